/*
 * Exposes three add-in state checks to the EC expression engine so that expressions can call them
 * by name. QuadriNamedExpressionProvider maps each known name to expression text of the form
 * Quadri.Name() that requires the "Quadri" symbol set. When that set is requested,
 * QuadriSymbolProvider publishes a Quadri namespace that binds those calls to its static methods.
 * Those methods read state from ORDQuadriAddIn.Instance at evaluation time.
 */
using System;

using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

using Bentley.Internal.MstnPlatformNET;
using Bentley.ECObjects.Expressions;

namespace OpenRoadsQuadri.OpenRoads
{
    [ExcludeFromCodeCoverage]
    class QuadriNamedExpressionProvider : INamedExpressionProvider
    {
        #region INamedExpressionProvider Members

        /// <summary>
        /// A known name yields an expression that calls the same-named method in the Quadri
        /// namespace and requires the "Quadri" symbol set, which PublishSymbols below supplies; any
        /// other name yields null.
        /// </summary>
        public NamedExpression GetExpressionByName(string name)
        {
            switch (name)
            {
                // Quadri
                case "EnableSendAndReceive":
                    {
                        var names = new StringCollection { "Quadri" };
                        return new NamedExpression(name, "", "Quadri.EnableSendAndReceive()", names);
                    }
                case "ConversionRuleThreadRunning":
                    {
                        var names = new StringCollection { "Quadri" };
                        return new NamedExpression(name, "", "Quadri.ConversionRuleThreadRunning()", names);
                    }
                case "ShowTransferAttachments":
                    {
                        var names = new StringCollection { "Quadri" };
                        return new NamedExpression(name, "", "Quadri.ShowTransferAttachments()", names);
                    }
            }
            return null;
        }

        /// <summary>
        /// The list is empty whatever the filter, so these expressions are reachable only by exact
        /// name through GetExpressionByName.
        /// </summary>
        public StringCollection GetAvailableExpressionList(string keywordFilter)
        {
            return new StringCollection();
        }

        public string Name
        {
            get { return "Quadri"; }
        }

        #endregion
    }

    [ExcludeFromCodeCoverage]
    class QuadriSymbolProvider : IECSymbolProvider, IExpressionBuilderPublisher
    {
        #region IECSymbolProvider Members

        public string Name
        {
            get { return "QuadriSymbolProvider"; }
        }

        public void DocumentSymbols(XmlTextWriter xwriter)
        {
        }

        public System.Collections.Generic.IList<string> GetListOfPublishSymbolSet()
        {
            return new string[] {};
        }

        /// <summary>
        /// This is false for every symbol and the published set list is empty, so publishing
        /// depends only on the set check in PublishSymbols.
        /// </summary>
        public bool ProvidesSymbol(string symbol)
        {
            return false;
        }

        /// <summary>
        /// Does nothing unless "Quadri" is requested. It builds a child context with three static
        /// method symbols bound to this class, then wraps it in a Quadri namespace so text like
        /// Quadri.EnableSendAndReceive() resolves.
        /// </summary>
        public void PublishSymbols(ref ECContext context, object contextObject, StringCollection requiredSymbolSets)
        {
            if (requiredSymbolSets.Contains("Quadri"))
            {
#pragma warning disable ref11
                ECContext ctx = new ECContext();
#pragma warning restore ref11
                TypeIdentifier me = new TypeIdentifier(typeof(QuadriSymbolProvider));

                ctx.AddSymbol(new StaticMethodSymbol("EnableSendAndReceive", me, "EnableSendAndReceive"));
                ctx.AddSymbol(new StaticMethodSymbol("ConversionRuleThreadRunning", me, "ConversionRuleThreadRunning"));
                ctx.AddSymbol(new StaticMethodSymbol("ShowTransferAttachments", me, "ShowTransferAttachments"));

#pragma warning disable ref11
                NamespaceSymbol nsQuadri = new NamespaceSymbol("Quadri", ctx);
#pragma warning restore ref11
                context.AddSymbol(nsQuadri);
            }
        }

        public void SymbolUsageComplete(StringCollection requiredSymbolSets)
        {
        }

        /// <summary>
        /// True only when a task is selected and the conversion rule thread is not running; a
        /// selected task with the thread running gives false.
        /// </summary>
        public static bool EnableSendAndReceive()
        {
            return ORDQuadriAddIn.Instance.TaskSelected && (!ORDQuadriAddIn.Instance.ConversionRuleThreadRunning);
        }

        public static bool ConversionRuleThreadRunning()
        {
            // The add-in flag is negated, so this returns true while the conversion rule thread is
            // not running.
            return !ORDQuadriAddIn.Instance.ConversionRuleThreadRunning;
        }

        public static bool ShowTransferAttachments()
        {
            // Passes the add-in flag through unchanged.
            return ORDQuadriAddIn.Instance.ShowTransferAttachments;
        }
        #endregion
    }
}
