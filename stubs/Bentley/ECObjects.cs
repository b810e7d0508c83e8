// Stands in for the CAD host SDK (part 001): EC schemas, instances and values on elements, and expression providers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Xml;
using Bentley.DgnPlatformNET.Elements;
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace Bentley.ECObjects.Schema
{
    public interface IECType
    {
        string DisplayLabel { get; }
    }

    public interface IECProperty
    {
        string Name { get; }
        string DisplayLabel { get; }
    }

    public interface IECClass
    {
        string DisplayLabel { get; }
        IEnumerable<IECProperty> Properties(bool includeBaseClassProperties);
    }

    public class ECPrimitiveType : IECType
    {
        public ECPrimitiveType(string displayLabel) { DisplayLabel = displayLabel; }

        public string DisplayLabel { get; }
    }

    public class ECProperty : IECProperty
    {
        public ECProperty(string name, string displayLabel) { Name = name; DisplayLabel = displayLabel; }

        public string Name { get; }
        public string DisplayLabel { get; }
    }

    /// <summary>An EC class; also the type of struct values.</summary>
    public class ECClass : IECClass, IECType
    {
        private readonly List<IECProperty> _properties;

        public ECClass(string displayLabel, ECClass baseClass, IEnumerable<IECProperty> properties)
        {
            DisplayLabel = displayLabel;
            BaseClass = baseClass;
            _properties = properties.ToList();
        }

        public string DisplayLabel { get; }
        public ECClass BaseClass { get; }

        public IEnumerable<IECProperty> Properties(bool includeBaseClassProperties) =>
            includeBaseClassProperties && BaseClass != null ? BaseClass.Properties(true).Concat(_properties) : _properties;
    }
}

namespace Bentley.ECObjects.Instance
{
    public enum CalculatedPropertyState { Mandatory, UserDefined }

    public interface IECPropertyValue
    {
        bool IsArray { get; }
        bool IsStruct { get; }
        bool IsPrimitive { get; }
        IEnumerable<IECPropertyValue> ContainedValues { get; }
        IECProperty Property { get; }
        IECType Type { get; }
        bool TryGetStringValue(out string value);
        bool TryGetDoubleValue(out double value);
    }

    public interface IECCalculatedPropertyValue : IECPropertyValue
    {
        CalculatedPropertyState State { get; set; }
        bool Calculate(CalculatedECPropertyEvaluator evaluator);
    }

    /// <summary>A primitive value (a string, or null when unset), or an array or struct of contained values.</summary>
    public class ECPropertyValue : IECPropertyValue
    {
        private readonly List<IECPropertyValue> _contained;
        private readonly bool _isArray;
        /// <summary>
        /// Primitive values are kept only as text in this stub, and a double is read by parsing
        /// that text with the invariant culture, so an unset or non-numeric value gives false and
        /// zero; the SDK's property values hold typed primitive values instead.
        /// </summary>
        private readonly string StringValue;

        public ECPropertyValue(IECProperty property, IECType type, string value)
        {
            Property = property;
            Type = type;
            StringValue = value;
        }

        public ECPropertyValue(IECProperty property, IECType type, bool isArray, IEnumerable<IECPropertyValue> containedValues)
        {
            Property = property;
            Type = type;
            _isArray = isArray;
            _contained = containedValues.ToList();
        }

        public bool IsArray => _contained != null && _isArray;
        public bool IsStruct => _contained != null && !_isArray;
        public bool IsPrimitive => _contained == null;
        public IEnumerable<IECPropertyValue> ContainedValues => _contained ?? Enumerable.Empty<IECPropertyValue>();
        public IECProperty Property { get; }
        public IECType Type { get; }

        public bool TryGetStringValue(out string value)
        {
            value = StringValue;
            return IsPrimitive && value != null;
        }

        public bool TryGetDoubleValue(out double value)
        {
            value = 0;
            return TryGetStringValue(out var text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }

    public class CalculatedECPropertyEvaluator
    {
        /// <summary>
        /// The property is ignored and the evaluator holds nothing in this stub, unlike the SDK's
        /// evaluator, which works out the value of the calculated property it is built for.
        /// </summary>
        public CalculatedECPropertyEvaluator(IECProperty property)
        {
        }
    }
}

namespace Bentley.ECObjects.Expressions
{
    public class NamedExpression
    {
        /// <summary>
        /// All arguments are dropped in this stub, so a named expression carries no name,
        /// description or expression text, unlike the SDK's class, which keeps them.
        /// </summary>
        public NamedExpression(string name, string description, string expression, StringCollection requiredSymbolSets)
        {
        }
    }

    public interface INamedExpressionProvider
    {
        string Name { get; }
        NamedExpression GetExpressionByName(string name);
        StringCollection GetAvailableExpressionList(string keywordFilter);
    }

    public interface IECSymbolProvider
    {
        string Name { get; }
        void PublishSymbols(ref ECContext context, object contextObject, StringCollection requiredSymbolSets);
        void SymbolUsageComplete(StringCollection requiredSymbolSets);
    }

    public interface IExpressionBuilderPublisher
    {
        void DocumentSymbols(XmlTextWriter writer);
        IList<string> GetListOfPublishSymbolSet();
        bool ProvidesSymbol(string symbol);
    }

    public abstract class Symbol
    {
        protected Symbol(string name)
        {
        }
    }

    public class TypeIdentifier
    {
        public TypeIdentifier(Type type)
        {
        }
    }

    public class StaticMethodSymbol : Symbol
    {
        public StaticMethodSymbol(string name, TypeIdentifier type, string methodName) : base(name)
        {
        }
    }

    public class NamespaceSymbol : Symbol
    {
        public NamespaceSymbol(string name, ECContext context) : base(name)
        {
        }
    }

    public class ECContext
    {
        private readonly List<Symbol> _symbols = new List<Symbol>();

        public void AddSymbol(Symbol symbol) => _symbols.Add(symbol);
    }

    public class ECSymbolProviderManager
    {
        private readonly List<IECSymbolProvider> _providers = new List<IECSymbolProvider>();

        public static ECSymbolProviderManager GlobalSymbolProviderManager { get; } = new ECSymbolProviderManager();

        /// <summary>
        /// Providers are only collected in this stub and are never asked to publish their symbols,
        /// unlike the SDK's manager, which calls on them when expressions need their symbol sets.
        /// </summary>
        public void AddSymbolsProvider(IECSymbolProvider provider) => _providers.Add(provider);
    }
}

namespace Bentley.DgnPlatformNET.DgnEC
{
    [Flags]
    public enum ECQueryProcessFlags { PrimaryInstance = 1, RelatedInstance = 2, AllBaseElementProperties = 4 }

    public interface IDgnECInstance
    {
        IECClass ClassDefinition { get; }
        IECPropertyValue GetPropertyValue(string propertyName);
    }

    public class DgnECInstance : IDgnECInstance
    {
        private readonly List<IECPropertyValue> _values;

        public DgnECInstance(IECClass classDefinition, IEnumerable<IECPropertyValue> values)
        {
            ClassDefinition = classDefinition;
            _values = values.ToList();
        }

        public IECClass ClassDefinition { get; }

        public IECPropertyValue GetPropertyValue(string propertyName) => _values.FirstOrDefault(v => v.Property.Name == propertyName);
    }

    public sealed class DgnECInstanceCollection : IEnumerable<IDgnECInstance>, IDisposable
    {
        private readonly List<IDgnECInstance> _instances;

        internal DgnECInstanceCollection(IEnumerable<IDgnECInstance> instances) { _instances = instances.ToList(); }

        public IEnumerator<IDgnECInstance> GetEnumerator() => _instances.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() => _instances.Clear();
    }

    public class DgnECManager
    {
        public static DgnECManager Manager { get; } = new DgnECManager();

        /// <summary>
        /// Attaches an instance to the element; a related one comes from a related item. Primary
        /// instances are returned for PrimaryInstance and AllBaseElementProperties.
        /// </summary>
        public void AddElementInstance(Element element, IDgnECInstance instance, bool related) => element.ECInstances.Add((instance, related));

        public DgnECInstanceCollection GetElementProperties(Element element, ECQueryProcessFlags flags) =>
            new DgnECInstanceCollection(element.ECInstances
                .Where(i => i.Related ? flags.HasFlag(ECQueryProcessFlags.RelatedInstance) : (flags & (ECQueryProcessFlags.PrimaryInstance | ECQueryProcessFlags.AllBaseElementProperties)) != 0)
                .Select(i => i.Instance));
    }
}
