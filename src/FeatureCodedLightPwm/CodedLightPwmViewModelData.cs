/*
 * Holds the settings of a coded-light PWM feature as a keyed set of parameters: ten duty-cycle
 * values, a calibrated LED current, a reference voltage and ten containers of offset rows, one for
 * each duty-cycle step. The public constructor builds the parameter dictionary and then fills in
 * ranges and defaults. The typed properties are only casts over that dictionary, so its keys and
 * element types must match them. Clone goes through a private copy constructor that rebuilds the
 * dictionary and has the base class copy values into it. Copy checks the source type first and
 * raises a change notification afterwards. Offset defaults come from CreateOffset, which builds
 * five sign patterns for each container.
 */
using FeatureGenerics.ViewModel;
using System;
using System.Collections.Generic;
using Utility;

namespace FeatureCodedLightPwm
{
    /// <summary>
    /// Relies on FeatureViewModel for the Parameters dictionary, value copying (base.Copy),
    /// comparison (EqualsWithParams) and change notification.
    /// </summary>
    public class CodedLightPwmViewModelData : FeatureViewModel
    {
        public CodedLightPwmViewModelData(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            // Marks the feature as having no enable flag; the copy constructor does not set this
            // itself.
            this.HasEnabled = false;
            // The dictionary has to exist before defaults are set, because every property used by
            // InitializeDefaultValues indexes it.
            this.InitializeParameterDictionary();
            this.InitializeDefaultValues();
        }

        /// <summary>
        /// Used only by Clone. It skips InitializeDefaultValues, so every value comes from the
        /// source. It calls base.Copy directly, so the type check and change notification in the
        /// public Copy do not run.
        /// </summary>
        private CodedLightPwmViewModelData(CodedLightPwmViewModelData model)
            : base(model.FeatureId, model.ReadableName, model.FeatureVersion, model.FeatureIdExtension)
        {
            // Gives the clone its own dictionary and parameter objects before base.Copy runs, so
            // it does not reuse the source's dictionary instance.
            this.InitializeParameterDictionary();
            base.Copy(model);
        }

        #region Parameters

        /// <summary>
        /// Each getter looks up its key and casts the entry. A missing key throws
        /// KeyNotFoundException and an entry of another type throws InvalidCastException. The
        /// getter returns the stored object, so setting its Min, Max or Value changes this model
        /// directly.
        /// </summary>
        public Parameter<ushort> DutyCycle10Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle10Percent]; }
        }

        public Parameter<ushort> DutyCycle20Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle20Percent]; }
        }

        public Parameter<ushort> DutyCycle30Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle30Percent]; }
        }

        public Parameter<ushort> DutyCycle40Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle40Percent]; }
        }

        public Parameter<ushort> DutyCycle50Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle50Percent]; }
        }

        public Parameter<ushort> DutyCycle60Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle60Percent]; }
        }

        public Parameter<ushort> DutyCycle70Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle70Percent]; }
        }

        public Parameter<ushort> DutyCycle80Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle80Percent]; }
        }

        public Parameter<ushort> DutyCycle90Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle90Percent]; }
        }

        public Parameter<ushort> DutyCycle100Percent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.DutyCycle100Percent]; }
        }

        public Parameter<ushort> CalibratedLedCurrent
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.CalibratedLedCurrent]; }
        }

        public Parameter<ushort> ReferenceVoltage
        {
            get { return (Parameter<ushort>)this.Parameters[FeatureSet.CodedLightPwm.ReferenceVoltage]; }
        }

        /// <summary>
        /// These properties are named OffsetNNPercent but read the keys PwmOffsetsNNPercent, so
        /// search by key when tracing them to the dictionary.
        /// </summary>
        public ContainerParameter<Offset> Offset10Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets10Percent]; }
        }

        public ContainerParameter<Offset> Offset20Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets20Percent]; }
        }

        public ContainerParameter<Offset> Offset30Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets30Percent]; }
        }

        public ContainerParameter<Offset> Offset40Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets40Percent]; }
        }

        public ContainerParameter<Offset> Offset50Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets50Percent]; }
        }

        public ContainerParameter<Offset> Offset60Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets60Percent]; }
        }

        public ContainerParameter<Offset> Offset70Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets70Percent]; }
        }

        public ContainerParameter<Offset> Offset80Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets80Percent]; }
        }

        public ContainerParameter<Offset> Offset90Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets90Percent]; }
        }

        public ContainerParameter<Offset> Offset100Percent
        {
            get { return (ContainerParameter<Offset>)this.Parameters[FeatureSet.CodedLightPwm.PwmOffsets100Percent]; }
        }
        #endregion Parameters

        /// <summary>
        /// Returns a new instance built by the private copy constructor; callers get it typed as
        /// object and must cast it.
        /// </summary>
        public override object Clone()
        {
            return new CodedLightPwmViewModelData(this);
        }

        public override bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            // Any other type, and null, gives false before any parameter is compared.
            CodedLightPwmViewModelData model = other as CodedLightPwmViewModelData;
            if (model == null)
            {
                return false;
            }

            // Passes both flags through unchanged; the base class decides what each flag includes
            // in the comparison.
            return this.EqualsWithParams(model, compareEnable, compareConfiguration);
        }

        public override void Copy(FeatureViewModel model)
        {
            // The type check comes before base.Copy, so a wrong source throws without changing any
            // value. The exception message is a localized string looked up by id.
            CodedLightPwmViewModelData codedLightPwmModel = model as CodedLightPwmViewModelData;
            if (codedLightPwmModel == null)
            {
                throw new ArgumentException(ResourceStrings.LookupString(6604));
            }

            base.Copy(model);
            // Raised once, after all values are copied, so listeners see the finished state. The
            // meaning of the false argument is defined by the base class.
            this.InvokeViewModelChanged(false);
        }

        /// <summary>
        /// The constructors call this virtual method. Sealing it keeps subclasses from overriding
        /// it, so the constructor calls always run this version. It replaces the whole dictionary
        /// and drops any earlier parameters. In each entry the key and the parameter id are the
        /// same FeatureSet constant, and the display label comes from a Strings resource.
        /// </summary>
        public sealed override void InitializeParameterDictionary()
        {
            this.Parameters = new Dictionary<string, Parameter>
            {
                { FeatureSet.CodedLightPwm.DutyCycle10Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle10Percent, Strings.ResourceString04) },
                { FeatureSet.CodedLightPwm.DutyCycle20Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle20Percent, Strings.ResourceString05) },
                { FeatureSet.CodedLightPwm.DutyCycle30Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle30Percent, Strings.ResourceString06) },
                { FeatureSet.CodedLightPwm.DutyCycle40Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle40Percent, Strings.ResourceString07) },
                { FeatureSet.CodedLightPwm.DutyCycle50Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle50Percent, Strings.ResourceString08) },
                { FeatureSet.CodedLightPwm.DutyCycle60Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle60Percent, Strings.ResourceString09) },
                { FeatureSet.CodedLightPwm.DutyCycle70Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle70Percent, Strings.ResourceString10) },
                { FeatureSet.CodedLightPwm.DutyCycle80Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle80Percent, Strings.ResourceString11) },
                { FeatureSet.CodedLightPwm.DutyCycle90Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle90Percent, Strings.ResourceString12) },
                { FeatureSet.CodedLightPwm.DutyCycle100Percent, new Parameter<ushort>(FeatureSet.CodedLightPwm.DutyCycle100Percent, Strings.ResourceString03) },
                { FeatureSet.CodedLightPwm.CalibratedLedCurrent, new Parameter<ushort>(FeatureSet.CodedLightPwm.CalibratedLedCurrent, Strings.ResourceString01) },
                { FeatureSet.CodedLightPwm.ReferenceVoltage, new Parameter<ushort>(FeatureSet.CodedLightPwm.ReferenceVoltage, Strings.ResourceString25) },
                { FeatureSet.CodedLightPwm.PwmOffsets10Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets10Percent, Strings.ResourceString15) },
                { FeatureSet.CodedLightPwm.PwmOffsets20Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets20Percent, Strings.ResourceString16) },
                { FeatureSet.CodedLightPwm.PwmOffsets30Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets30Percent, Strings.ResourceString17) },
                { FeatureSet.CodedLightPwm.PwmOffsets40Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets40Percent, Strings.ResourceString18) },
                { FeatureSet.CodedLightPwm.PwmOffsets50Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets50Percent, Strings.ResourceString19) },
                { FeatureSet.CodedLightPwm.PwmOffsets60Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets60Percent, Strings.ResourceString20) },
                { FeatureSet.CodedLightPwm.PwmOffsets70Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets70Percent, Strings.ResourceString21) },
                { FeatureSet.CodedLightPwm.PwmOffsets80Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets80Percent, Strings.ResourceString22) },
                { FeatureSet.CodedLightPwm.PwmOffsets90Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets90Percent, Strings.ResourceString23) },
                { FeatureSet.CodedLightPwm.PwmOffsets100Percent, new ContainerParameter<Offset>(FeatureSet.CodedLightPwm.PwmOffsets100Percent, Strings.ResourceString14) }
            };
        }

        /// <summary>
        /// Must run after InitializeParameterDictionary. All ten duty cycles share the range 0 to
        /// ig(23), and each gets its own default from consecutive indices 34 through 43, ordered
        /// 10% to 100%.
        /// </summary>
        private void InitializeDefaultValues()
        {
            DutyCycle10Percent.Min = 0;
            DutyCycle10Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle10Percent.Value = (ushort)ConstantSource.ig(34);
            DutyCycle20Percent.Min = 0;
            DutyCycle20Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle20Percent.Value = (ushort)ConstantSource.ig(35);
            DutyCycle30Percent.Min = 0;
            DutyCycle30Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle30Percent.Value = (ushort)ConstantSource.ig(36);
            DutyCycle40Percent.Min = 0;
            DutyCycle40Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle40Percent.Value = (ushort)ConstantSource.ig(37);
            DutyCycle50Percent.Min = 0;
            DutyCycle50Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle50Percent.Value = (ushort)ConstantSource.ig(38);
            DutyCycle60Percent.Min = 0;
            DutyCycle60Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle60Percent.Value = (ushort)ConstantSource.ig(39);
            DutyCycle70Percent.Min = 0;
            DutyCycle70Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle70Percent.Value = (ushort)ConstantSource.ig(40);
            DutyCycle80Percent.Min = 0;
            DutyCycle80Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle80Percent.Value = (ushort)ConstantSource.ig(41);
            DutyCycle90Percent.Min = 0;
            DutyCycle90Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle90Percent.Value = (ushort)ConstantSource.ig(42);
            DutyCycle100Percent.Min = 0;
            DutyCycle100Percent.Max = (ushort)ConstantSource.ig(23);
            DutyCycle100Percent.Value = (ushort)ConstantSource.ig(43);
            // Current and voltage share the maximum ig(44), which is set apart from the duty-cycle
            // maximum. The current starts at 0, while the voltage gets the default ig(45).
            CalibratedLedCurrent.Min = 0;
            CalibratedLedCurrent.Max = (ushort)ConstantSource.ig(44);
            CalibratedLedCurrent.Value = 0;
            ReferenceVoltage.Min = 0;
            ReferenceVoltage.Max = (ushort)ConstantSource.ig(44);
            ReferenceVoltage.Value = (ushort)ConstantSource.ig(45);
            // Only the Parameters list of the temporary container is kept, so the dictionary's
            // container keeps its own key and label. Some indices are reused: 34 is also the 10%
            // duty default, 48 is the 20% toH and the 50% toOne, and 52 is the 40% toH and the 90%
            // toOne. The third argument is passed as 1, the same as its default.
            Offset10Percent.Parameters = CreateOffset((short)ConstantSource.ig(34), (short)ConstantSource.ig(46), 1).Parameters;
            Offset20Percent.Parameters = CreateOffset((short)ConstantSource.ig(47), (short)ConstantSource.ig(48), 1).Parameters;
            Offset30Percent.Parameters = CreateOffset((short)ConstantSource.ig(49), (short)ConstantSource.ig(50), 1).Parameters;
            Offset40Percent.Parameters = CreateOffset((short)ConstantSource.ig(51), (short)ConstantSource.ig(52), 1).Parameters;
            Offset50Percent.Parameters = CreateOffset((short)ConstantSource.ig(48), (short)ConstantSource.ig(53), 1).Parameters;
            Offset60Percent.Parameters = CreateOffset((short)ConstantSource.ig(54), (short)ConstantSource.ig(55), 1).Parameters;
            Offset70Percent.Parameters = CreateOffset((short)ConstantSource.ig(56), (short)ConstantSource.ig(57), 1).Parameters;
            Offset80Percent.Parameters = CreateOffset((short)ConstantSource.ig(58), (short)ConstantSource.ig(59), 1).Parameters;
            Offset90Percent.Parameters = CreateOffset((short)ConstantSource.ig(52), (short)ConstantSource.ig(60), 1).Parameters;
            Offset100Percent.Parameters = CreateOffset((short)ConstantSource.ig(61), (short)ConstantSource.ig(62), 1).Parameters;
        }

        /// <summary>
        /// Builds a container of Offset rows from one magnitude for the outer points (toOne), one
        /// for the inner points (toH) and a centre value (toZero). Rows 0 and 1 fill only the
        /// positive side, row 2 is symmetric, and rows 3 and 4 mirror rows 1 and 0 on the negative
        /// side. The centre is toZero in every row.
        /// </summary>
        private ContainerParameter<Offset> CreateOffset(short toOne, short toH, short toZero = 1)
        {
            // The label comes from a resource lookup and the second argument is empty. Callers in
            // this file keep only the Parameters list, so both are discarded there.
            ContainerParameter<Offset> offset = new ContainerParameter<Offset>(ResourceStrings.LookupString(6161), "");
            // The row count comes from ig(13). The switch handles i from 0 to 4. Any later index
            // still adds an Offset left as constructed. A count below five leaves out the later
            // patterns.
            for (int i = 0; i < ConstantSource.ig(13); i++)
            {
                Offset o = new Offset();
                switch (i)
                {
                    // With toOne=10, toH=5 and toZero=1, this row is MinusOne 0, MinusH 0, Zero 1,
                    // PlusH 5, PlusOne 10.
                    case 0:
                        o.MinusOne.Value = 0;
                        o.MinusH.Value = 0;
                        o.Zero.Value = toZero;
                        o.PlusH.Value = toH;
                        o.PlusOne.Value = toOne;
                        break;

                    // Same as row 0 without the inner point: 0, 0, 1, 0, 10 for the example
                    // values.
                    case 1:
                        o.MinusOne.Value = 0;
                        o.MinusH.Value = 0;
                        o.Zero.Value = toZero;
                        o.PlusH.Value = 0;
                        o.PlusOne.Value = toOne;
                        break;

                    // Symmetric about the centre: -10, -5, 1, 5, 10 for the example values.
                    case 2:
                        // Unary minus promotes the short to int, so the result is cast back to
                        // short.
                        o.MinusOne.Value = (short)-toOne;
                        o.MinusH.Value = (short)-toH;
                        o.Zero.Value = toZero;
                        o.PlusH.Value = toH;
                        o.PlusOne.Value = toOne;
                        break;

                    // Mirror of row 1 on the negative side: -10, 0, 1, 0, 0 for the example
                    // values.
                    case 3:
                        o.MinusOne.Value = (short)-toOne;
                        o.MinusH.Value = 0;
                        o.Zero.Value = toZero;
                        o.PlusH.Value = 0;
                        o.PlusOne.Value = 0;
                        break;

                    // Mirror of row 0 on the negative side: -10, -5, 1, 0, 0 for the example
                    // values.
                    case 4:
                        o.MinusOne.Value = (short)-toOne;
                        o.MinusH.Value = (short)-toH;
                        o.Zero.Value = toZero;
                        o.PlusH.Value = 0;
                        o.PlusOne.Value = 0;
                        break;
                }

                // Rows are appended in loop order, so a row's index in the list equals its pattern
                // number i.
                offset.Parameters.Add(o);
            }

            // The caller takes this container's Parameters list; the container itself is not
            // stored in the dictionary.
            return offset;
        }
    }
}
