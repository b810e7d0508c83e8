// Stand-in for the model server's own window: what its user sets up there (selections, reservations, documents, units, versions).
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvovo.Novapoint.Service;
using Novapoint.Service.TaskConnector;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;
using Task = Novapoint.Service.TaskConnector.Task;

namespace ModelServer
{
    public static class ServerDesk
    {
        // Sets the tasks the task takes as input (its calculation basis).
        public static void SelectInputTasks(Guid task, params Guid[] inputs) => Server.Write(s =>
        {
            s.Get(task).Inputs = inputs.Select(g => s.Get(g).Guid).ToList();
        });

        public static Task CreateCollectionTask(string name, params Guid[] selected) => Server.Write(s =>
        {
            TaskRecord collection = s.Add(name, TaskKind.Collection, 0);
            collection.Inputs = selected.Select(g => s.Get(g).Guid).ToList();
            return s.Build(collection, _ => true);
        });

        public static void SetReservation(Guid task, ReservationStatus status) => Server.Write(s => { s.Get(task).Status = status; });

        public static void AttachDocument(Guid task, string name, byte[] content) =>
            Server.Write(s => s.Get(task).Documents.Add(new KeyValuePair<string, byte[]>(name, content)));

        public static void SetUnitSystem(UnitSystem unitSystem, FootType footType) => Server.Write(s =>
        {
            s.UnitSystem = unitSystem;
            s.FootType = footType;
        });

        public static void SetVersions(Version application, Version connector) => Server.Write(s =>
        {
            s.ApplicationVersion = application.ToString();
            s.ConnectorVersion = connector.ToString();
        });
    }
}
