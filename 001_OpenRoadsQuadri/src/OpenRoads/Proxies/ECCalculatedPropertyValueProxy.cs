/*
 * Extends the property-value proxy with control over how a calculated EC property gets its value,
 * and can trigger a recalculation.
 */
using Bentley.ECObjects.Instance;
using Bentley.ECObjects.Schema;

namespace OpenRoadsQuadri.OpenRoads.Proxies
{
    using CalculatedPropertyState = Bentley.ECObjects.Instance.CalculatedPropertyState;

    internal class ECCalculatedPropertyValueProxy : ECPropertyValueProxy, IECCalculatedPropertyValueProxy
    {
        public IECCalculatedPropertyValue BackingECCalulatedPropertyValue { get; }

        public ECCalculatedPropertyValueProxy(IECCalculatedPropertyValue backingECCalulatedPropertyValue) : base(backingECCalulatedPropertyValue)
        {
            BackingECCalulatedPropertyValue = backingECCalulatedPropertyValue;
        }

        public bool ShouldCalculatePropertyValue
        {
            // True only when the state is Mandatory; every other state reads as false.
            get => BackingECCalulatedPropertyValue.State == CalculatedPropertyState.Mandatory;
            // Setting false writes UserDefined, so assigning true then false does not restore a
            // state other than these two.
            set => BackingECCalulatedPropertyValue.State = value
                ? CalculatedPropertyState.Mandatory
                : CalculatedPropertyState.UserDefined;
        }

        public OpenRoadsQuadri.CalculatedPropertyState State
        {
            // Both conversions cast the enums by numeric value.
            // OpenRoadsQuadri.CalculatedPropertyState must keep the same underlying numbers as the
            // library enum, or states will be mismatched.
            get => (OpenRoadsQuadri.CalculatedPropertyState)BackingECCalulatedPropertyValue.State;
            set => BackingECCalulatedPropertyValue.State = (CalculatedPropertyState)value;
        }

        public bool Calculate()
        {
            // A new evaluator is built from the value's own property on every call, and the
            // library's success flag is returned unchanged.
            var evaluator = new CalculatedECPropertyEvaluator(BackingECCalulatedPropertyValue.Property);

            return BackingECCalulatedPropertyValue.Calculate(evaluator);
        }
    }
}
