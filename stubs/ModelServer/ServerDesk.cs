// Stand-in for the model server's own window: what its user sets up there (selections, reservations, versions).
using System;
using System.Linq;
using Novapoint.Service.TaskConnector;
using ReservationStatus = Cyvovo.Novapoint.Service.TaskType.ReservationStatus;

namespace ModelServer
{
    public static class ServerDesk
    {
        // Sets the tasks the task takes as input (its calculation basis).
        public static void SelectInputTasks(Guid task, params Guid[] inputs) => Server.Write(s =>
        {
            s.Get(task).Inputs = inputs.Select(g => s.Get(g).Guid).ToList();
        });

        public static void SetReservation(Guid task, ReservationStatus status) => Server.Write(s => { s.Get(task).Status = status; });

        public static void SetVersions(Version application, Version connector) => Server.Write(s =>
        {
            s.ApplicationVersion = application.ToString();
            s.ConnectorVersion = connector.ToString();
        });
    }
}
