[assembly: System.CLSCompliant(false)]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("TBCQuadri.Tests")]

namespace TBCQuadri;

using System;
using Trimble.Sdk.UI;
using Trimble.Vce.Interfaces.Client;
/// <summary>
/// Ignore is 0, so a default-initialized value means Ignore.
/// </summary>
public enum FeatureDefinitionMode
{
    UseExisting = 1,
    UseQuadri = 2,
    Ignore = 0,
    /// <summary>
    /// The same choice as Ignore: objects are imported without feature definitions and
    /// attributes.
    /// </summary>
    NoAttributes = Ignore
}

/// <summary>
/// Entry points for the connector's task, transfer, settings and about commands.
/// </summary>
public interface IConnector
{
    /// <summary>
    /// Clears the Quadri task for the Connector.
    /// </summary>
    void ClearTask();

    /// <summary>
    /// Creates and selects the Quadri task for the Connector.
    /// </summary>
    /// <param name="command">The Quadri Create Task command.</param>
    void CreateTask(IUiCommand command);

    /// <summary>
    /// Transfer project design data to Quadri.
    /// </summary>
    void PushToQuadri(IProject project);

    /// <summary>
    /// Transfer project design data from Quadri.
    /// </summary>
    void PullFromQuadri(IProject project, bool getIllustrationObjects);

    /// <summary>
    /// Selects the Quadri task for the Connector.
    /// </summary>
    /// <param name="command">The Quadri Select Task command.</param>
    void SelectTask(IUiCommand command);

    /// <summary>
    /// Shows the about box for the Quadri Connector.
    /// </summary>
    void ShowAbout();

    /// <summary>
    /// Shows the settings box for the Quadri Connector.
    /// </summary>
    /// <param name="command">The Quadri Settings command.</param>
    void ShowSettings(IUiCommand command);
}
