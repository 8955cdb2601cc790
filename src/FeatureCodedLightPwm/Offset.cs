/*
 * Groups five short-valued PWM offset parameters into one composite Parameter. The children are
 * held in named fields and also in a dictionary keyed by their FeatureSet ids, and status,
 * validity, equality, clipping, validation and serialization all walk that dictionary. Each
 * child's change event is relayed as the composite's own, except during Copy, which detaches the
 * relay and raises one Offset change at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureCodedLightPwm
{
    public class Offset : Parameter
    {
        /// <summary>
        /// Filled by AddParameters only after the five fields hold their final objects, so fields
        /// and dictionary refer to the same instances.
        /// </summary>
        private readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();

        private readonly Parameter<short> _minusOne = new Parameter<short>(FeatureSet.CodedLightPwm.PwmOffsetMinusOne, Strings.MinusOneLabel);
        private readonly Parameter<short> _minusH = new Parameter<short>(FeatureSet.CodedLightPwm.PwmOffsetMinusH, Strings.MinusHLabel);
        private readonly Parameter<short> _zero = new Parameter<short>(FeatureSet.CodedLightPwm.PwmOffsetZero, Strings.ZeroLabel);
        private readonly Parameter<short> _plusH = new Parameter<short>(FeatureSet.CodedLightPwm.PwmOffsetPlusH, Strings.PlusHLabel);
        private readonly Parameter<short> _plusOne = new Parameter<short>(FeatureSet.CodedLightPwm.PwmOffsetPlusOne, Strings.PlusOneLabel);

        public Offset() : base (Strings.OffsetFeatureName, "")
        {
            AddParameters();
            AddParametersParameterChangedEventHandlers();

            // Each child's allowed range is set here from DataRangeGenerator; the copy constructor
            // sets no ranges and takes each child as cloned from the source.
            _minusOne.Min = DataRangeGenerator.PwmOffsetMinusOneMin;
            _minusOne.Max = DataRangeGenerator.PwmOffsetMinusOneMax;

            _minusH.Min = DataRangeGenerator.PwmOffsetMinusHMin;
            _minusH.Max = DataRangeGenerator.PwmOffsetMinusHMax;

            _zero.Min = DataRangeGenerator.PwmOffsetZeroMin;
            _zero.Max = DataRangeGenerator.PwmOffsetZeroMax;

            _plusOne.Min = DataRangeGenerator.PwmOffsetPlusOneMin;
            _plusOne.Max = DataRangeGenerator.PwmOffsetPlusOneMax;

            _plusH.Min = DataRangeGenerator.PwmOffsetPlusHMin;
            _plusH.Max = DataRangeGenerator.PwmOffsetPlusHMax;
        }

        public Offset(Offset offset) : base(offset.Name, "")
        {
            RemoveParametersParameterChangedEventHandlers();

            // Field initializers have already built fresh children; these clones replace them
            // before AddParameters runs, so the dictionary holds the clones.
            _minusOne = (Parameter<short>) offset.MinusOne.Clone();
            _minusH = (Parameter<short>) offset.MinusH.Clone();
            _zero = (Parameter<short>) offset.Zero.Clone();
            _plusH = (Parameter<short>) offset.PlusH.Clone();
            _plusOne = (Parameter<short>) offset.PlusOne.Clone();

            _status = offset.Status;
            _message = offset.StatusMessage;

            AddParameters();
            AddParametersParameterChangedEventHandlers();
        }

        public Parameter<short> MinusOne => _minusOne;
        public Parameter<short> MinusH => _minusH;
        public Parameter<short> Zero => _zero;
        public Parameter<short> PlusH => _plusH;
        public Parameter<short> PlusOne => _plusOne;

        public Dictionary<string, Parameter> Parameters => _parameters;

        /// <summary>
        /// Child messages are concatenated with no separator between them.
        /// </summary>
        public override string StatusMessage => _parameters.Values.Aggregate(string.Empty, (current, parameter) => current + parameter.StatusMessage);
        /// <summary>
        /// Uses the non-short-circuit &amp;, so every child's IsValid is evaluated even after one
        /// returns false.
        /// </summary>
        public override bool IsValid => _parameters.Values.Aggregate(true, (current, parameter) => current & parameter.IsValid);

        public override bool Equals(Parameter other)
        {
            // A null or non-Offset argument compares unequal.
            Offset parameter = other as Offset;
            if (parameter == null)
                return false;

            bool result = true;

            // Keys are looked up in the other Offset's dictionary; both instances fill theirs
            // through AddParameters, so the same five keys exist on each side.
            foreach (var currentParameter in _parameters)
            {
                result &= currentParameter.Value.Equals(parameter.Parameters[currentParameter.Key]);
            }

            return result;
        }

        public override void Copy(Parameter other)
        {
            // The cast throws if other is not an Offset, unlike Equals, which returns false.
            Offset parameter = (Offset)other;

            // Detaching the relay keeps the five child copies from being forwarded one by one, so
            // listeners get the single Offset notification raised below.
            RemoveParametersParameterChangedEventHandlers();

            _minusOne.Copy(parameter.MinusOne);
            _minusH.Copy(parameter.MinusH);
            _zero.Copy(parameter.Zero);
            _plusH.Copy(parameter.PlusH);
            _plusOne.Copy(parameter.PlusOne);

            AddParametersParameterChangedEventHandlers();

            InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Offset);
        }

        public override object Clone()
        {
            return new Offset(this);
        }

        public override void Clip()
        {
            foreach (var parameter in _parameters.Values)
                parameter.Clip();

            // Recomputes the composite status and message from the children after each has clipped
            // itself; Validate repeats this step.
            _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
        }

        public override void Validate()
        {
            foreach (var parameter in _parameters.Values)
                parameter.Validate();

            _status = ViewModelUtility.GetCombinedStatus(_parameters.Values.ToList(), ref _message);
        }

        public override SerializedFeatureItemData Serialize()
        {
            // One item named by ReadableName whose values are the five children's own serialized
            // items.
            var pwmOffset = new SerializedFeatureItemData(ReadableName, "", "", null);

            foreach (var param in _parameters.Values)
                pwmOffset.ItemValues.Add(param.Serialize());

            return pwmOffset;
        }

        private void AddParametersParameterChangedEventHandlers()
        {
            foreach (var parameter in _parameters.Values)
                parameter.ParameterChanged += OnParameterChanged;
        }

        private void RemoveParametersParameterChangedEventHandlers()
        {
            foreach (var parameter in _parameters.Values)
                parameter.ParameterChanged -= OnParameterChanged;
        }

        /// <summary>
        /// Passes the child's property name on unchanged, so listeners learn which offset changed.
        /// </summary>
        private void OnParameterChanged(object sender, ParameterChangedEventArgs eventArgs)
        {
            InvokeParameterChanged(eventArgs.PropertyThatChanged);
        }

        private void AddParameters()
        {
            // Dictionary.Add throws on a duplicate key, so this must run once per instance; each
            // constructor calls it exactly once.
            _parameters.Add(FeatureSet.CodedLightPwm.PwmOffsetMinusOne, _minusOne);
            _parameters.Add(FeatureSet.CodedLightPwm.PwmOffsetMinusH, _minusH);
            _parameters.Add(FeatureSet.CodedLightPwm.PwmOffsetZero, _zero);
            _parameters.Add(FeatureSet.CodedLightPwm.PwmOffsetPlusH, _plusH);
            _parameters.Add(FeatureSet.CodedLightPwm.PwmOffsetPlusOne, _plusOne);
        }
    }
}
