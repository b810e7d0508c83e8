/*
 * Static command entry points for the add-in. Each method takes the raw, unparsed argument text of
 * its command and passes it unchanged to the method with the same suffix on the shared
 * ORDQuadriAddIn.Instance. All state and behaviour therefore live on that one object, and this
 * class holds none. The attribute keeps these one-line forwarders out of coverage figures.
 */
using System.Diagnostics.CodeAnalysis;

namespace OpenRoadsQuadri
{
    [ExcludeFromCodeCoverage]
    public sealed class Keyin
    {
        public static void CmdQuadriCreateTask(string unparsed) => ORDQuadriAddIn.Instance.QuadriCreateTask(unparsed);

        public static void CmdQuadriSelectTask(string unparsed) => ORDQuadriAddIn.Instance.QuadriSelectTask(unparsed);

        public static void CmdQuadriSendData(string unparsed) => ORDQuadriAddIn.Instance.QuadriSendData(unparsed);

        public static void CmdQuadriReceiveData(string unparsed) => ORDQuadriAddIn.Instance.QuadriReceiveData(unparsed);

        public static void CmdQuadriClearData(string unparsed) => ORDQuadriAddIn.Instance.QuadriClearData(unparsed);

        public static void CmdQuadriPickObjects(string unparsed) => ORDQuadriAddIn.Instance.QuadriPickObjects(unparsed);

        public static void CmdQuadriShowSettings(string unparsed) => ORDQuadriAddIn.Instance.QuadriShowSettings(unparsed);

        public static void CmdQuadriShowAbout(string unparsed) => ORDQuadriAddIn.Instance.QuadriShowAbout(unparsed);

        public static void CmdQuadriTransferAttachments(string unparsed) => ORDQuadriAddIn.Instance.QuadriTransferAttachments(unparsed);

        public static void CmdQuadriEnableTransferAttachments(string unparsed) => ORDQuadriAddIn.Instance.QuadriEnableTransferAttachments(unparsed);
    }
}
