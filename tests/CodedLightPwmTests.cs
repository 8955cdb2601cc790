/*
 * Builds the plug-in the way a host does, through Host, on a fresh MemoryBankDriver, then checks
 * factory defaults and validation, saving and loading through IFileDataHandler, the bytes and CRCs
 * that a write leaves in the three memory banks, reading back into TempModel, and Copy's change
 * notices. Each test makes its own Host or Hosts, so driver banks start at zero and no state
 * passes between tests. Failures of reads, writes and file calls are seen as messages in
 * Host.Errors, not as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Driver;
using FeatureCodedLightPwm;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;
using Xunit;

namespace CodedLightPwmTests
{
    /// <summary>
    /// Joins the plug-in's parts on the driver stand-in as the host does.
    /// </summary>
    internal sealed class Host
    {
        /// <summary>
        /// A new driver for each Host, so every bank a test reads starts as zeros unless that test
        /// wrote it.
        /// </summary>
        public readonly MemoryBankDriver Driver = new MemoryBankDriver();
        public readonly NetworkNode Node = new NetworkNode();
        /// <summary>
        /// Filled by the handler's ErrorMessage event; tests count these entries to check that a
        /// failure was reported exactly once.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public readonly CodedLightPwmViewModel Model;
        public readonly FeatureDataHandlerBase Handler;
        public readonly FeatureScript Script;

        public Host()
        {
            var plugin = new FeatureCodedLightPwm.FeatureCodedLightPwm();
            Model = (CodedLightPwmViewModel)plugin.GetViewModel(1);
            Handler = plugin.GetDataHandler(Model);
            Script = plugin.GetScript(ScriptNames.Read, Driver);
            Handler.Script = Script;
            Handler.ReadNode = Node;
            Handler.WriteNode = Node;
            Handler.ErrorMessage += (message, technicalDescription) => Errors.Add(message);
        }

        public IFileDataHandler File => (IFileDataHandler)Handler;

        public CodedLightPwmViewModelData TempModel => (CodedLightPwmViewModelData)Handler.TempModel;

        /// <summary>
        /// Bytes of the script's index-th memory bank: configuration, offsets 10–50, offsets 60–100.
        /// </summary>
        public byte[] Bank(int index, int address, int length)
        {
            // Reads the driver directly, not through the script, so it sees the raw bytes. Reading
            // needs no unlock. The byte casts keep address and length within 0..255, and address
            // plus length must stay within 256; for example, 4 + 251 = 255 fits.
            return Driver.ReadMemoryBank(Script.UsedMemoryBanks()[index], (byte)address, (byte)length, Node);
        }
    }

    public class CodedLightPwmTests
    {
        /// <summary>
        /// Casts each value of the offset row to Parameter&lt;short&gt;. The values come in
        /// Parameters' enumeration order, which the asserts take to be minus one, minus half, zero,
        /// plus half, plus one.
        /// </summary>
        private static IEnumerable<short> Values(Offset offset)
        {
            return offset.Parameters.Values.Cast<Parameter<short>>().Select(parameter => parameter.Value);
        }

        private static ushort[] DutyCycles(CodedLightPwmViewModelData model)
        {
            // Builds keys such as "DutyCycle10Percent", the same names the feature set uses, and
            // reads them in level order, 10 % to 100 %.
            return new[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100 }.Select(percent => ((Parameter<ushort>)model.Parameters["DutyCycle" + percent + "Percent"]).Value).ToArray();
        }

        [Fact]
        public void PluginHandsOutReadScriptViewModelAndDataHandler()
        {
            var plugin = new FeatureCodedLightPwm.FeatureCodedLightPwm();

            Assert.NotNull(plugin.GetScript(ScriptNames.Read, new MemoryBankDriver()));
            // Only the Read script id gives a script; any other id gives null.
            Assert.Null(plugin.GetScript("Write", new MemoryBankDriver()));
            var model = (CodedLightPwmViewModelData)plugin.GetViewModel(1, "other", "other");
            // The feature id stays the plug-in's own, even though "other" was passed in.
            Assert.Equal(plugin.FeatureId, model.FeatureId);
            Assert.Equal("CodedLight_8x8", model.DutyCycle10Percent.ReadableName);
            Assert.IsAssignableFrom<IFileDataHandler>(plugin.GetDataHandler(model));
        }

        [Fact]
        public void FactoryDefaultsAreValidAndEachOffsetTableFollowsItsRowPatterns()
        {
            var model = new Host().Model;
            model.Validate();

            Assert.True(model.IsValid);
            // The defaults are taken from row 0, so the patterns hold whatever one and half are.
            // For example, row 2 is symmetric (-one, -half, 1, half, one), while rows 3 and 4 have
            // zero at both plus positions.
            List<Offset> rows = model.Offset30Percent.Parameters;
            short one = rows[0].PlusOne.Value;
            short half = rows[0].PlusH.Value;
            Assert.Equal(new short[] { 0, 0, 1, half, one }, Values(rows[0]));
            Assert.Equal(new short[] { 0, 0, 1, 0, one }, Values(rows[1]));
            Assert.Equal(new short[] { (short)-one, (short)-half, 1, half, one }, Values(rows[2]));
            Assert.Equal(new short[] { (short)-one, 0, 1, 0, 0 }, Values(rows[3]));
            Assert.Equal(new short[] { (short)-one, (short)-half, 1, 0, 0 }, Values(rows[4]));
        }

        [Fact]
        public void ValueOutsideItsLimitsMakesTheModelInvalidUntilClipped()
        {
            var model = new Host().Model;
            Offset offset = model.Offset40Percent.Parameters[2];
            // Max + 1 is out of range only while Max is below ushort.MaxValue; at the maximum, the
            // cast wraps to 0, which is in range.
            model.DutyCycle60Percent.Value = (ushort)(model.DutyCycle60Percent.Max + 1);
            // Likewise, Min - 1 wraps to short.MaxValue if Min is short.MinValue.
            offset.MinusH.Value = (short)(offset.MinusH.Min - 1);

            model.Validate();
            Assert.False(model.IsValid);
            Assert.NotEmpty(model.DutyCycle60Percent.StatusMessage);
            Assert.False(offset.IsValid);
            Assert.NotEmpty(offset.StatusMessage);

            model.DutyCycle60Percent.Clip();
            // Clips the whole level container, which clips every row and every value in it. Clip
            // also resets each status to valid, so offset.IsValid holds without a new Validate.
            model.Offset40Percent.Clip();
            Assert.Equal(model.DutyCycle60Percent.Max, model.DutyCycle60Percent.Value);
            Assert.Equal(offset.MinusH.Min, offset.MinusH.Value);
            Assert.True(offset.IsValid);
            model.Validate();
            Assert.True(model.IsValid);
        }

        [Fact]
        public void SaveGivesAllItemsOnlyForAValidModelThatMayBeSaved()
        {
            var host = new Host();

            Assert.Equal(13, host.File.GetFeatureData(true).ItemData.Count);
            // With saving not allowed, the data has no items, and the asserts expect no error for
            // that case.
            Assert.Empty(host.File.GetFeatureData(false).ItemData);
            Assert.Empty(host.Errors);

            // Above the reference-voltage limit, so after Validate the model is not valid for
            // saving. The save then gives no items and raises exactly one error.
            host.Model.ReferenceVoltage.Value = ushort.MaxValue;
            host.Model.Validate();
            Assert.False(host.File.IsDataValidForSaving());
            Assert.Empty(host.File.GetFeatureData(true).ItemData);
            Assert.Single(host.Errors);
        }

        [Fact]
        public void LoadGivesTheSavedValuesBackAndRefusesDataThatLacksAnItem()
        {
            var source = new Host();
            source.Model.DutyCycle70Percent.Value = 700;
            source.Model.CalibratedLedCurrent.Value = 33;
            source.Model.Offset100Percent.Parameters[3].MinusOne.Value = -7;
            var data = source.File.GetFeatureData(true);
            var target = new Host();

            Assert.True(source.Model.EqualsViewModelFromDevice(target.File.SetFeatureData(data, true, true), false, true));
            // With configuration loading off, the returned model matches the target's own model,
            // so the values in the data are not taken.
            Assert.True(target.Model.EqualsViewModelFromDevice(target.File.SetFeatureData(data, true, false), false, true));
            Assert.Empty(target.Errors);

            // Removing one offset item is enough to make the load fail: it gives null and raises
            // exactly one error.
            data.ItemData.Remove(FeatureSet.CodedLightPwm.PwmOffsets60Percent);
            Assert.Null(target.File.SetFeatureData(data, true, true));
            Assert.Single(target.Errors);
        }

        [Fact]
        public void WritePutsEachValueAtItsBankAddressHighByteFirstWithTheThreeCrcs()
        {
            var host = new Host();
            // The high and low bytes differ (0x01 and 0x02), so the test can tell their order in
            // the bank.
            host.Model.CalibratedLedCurrent.Value = 0x0102;
            host.Model.ReferenceVoltage.Value = 0x0A0B;

            host.Handler.WriteConfiguration();

            Assert.Empty(host.Errors);
            byte[] configuration = host.Bank(0, 0, 29);
            ushort[] dutyCycles = DutyCycles(host.Model);
            for (int level = 0; level < 10; level++)
            {
                // Duty cycle n sits at 4 + 2n (high byte) and 5 + 2n (low byte). For example, a
                // value of 102 (0x0066) puts 0x00 at 4 and 0x66 at 5.
                Assert.Equal(dutyCycles[level] >> 8, configuration[4 + 2 * level]);
                Assert.Equal(dutyCycles[level] & 0xFF, configuration[5 + 2 * level]);
            }
            // The LED current is at 24..25 and the reference voltage at 26..27; the range end 28
            // is exclusive.
            Assert.Equal(new byte[] { 0x01, 0x02, 0x0A, 0x0B }, configuration[24..28]);
            // The configuration CRC covers the bytes in the order they were written: duty cycles,
            // reference voltage, LED current.
            byte[] written = configuration[4..24].Concat(configuration[26..28]).Concat(configuration[24..26]).ToArray();
            // The configuration CRC sits right after the values, at address 28.
            Assert.Equal(Calculation.Calculate8BitPolynomialCrcWithInversedOutput(written), configuration[28]);

            var model = host.Model;
            var halves = new[]
            {
                new[] { model.Offset10Percent, model.Offset20Percent, model.Offset30Percent, model.Offset40Percent, model.Offset50Percent },
                new[] { model.Offset60Percent, model.Offset70Percent, model.Offset80Percent, model.Offset90Percent, model.Offset100Percent }
            };
            for (int half = 0; half < 2; half++)
            {
                // Each half holds 5 levels × 5 rows × 5 values = 125 shorts, or 250 bytes,
                // starting at address 4. Its CRC follows at relative index 250, which is address
                // 254.
                byte[] bank = host.Bank(half + 1, 4, 251);
                short[] values = halves[half].SelectMany(level => level.Parameters.SelectMany(Values)).ToArray();
                for (int i = 0; i < values.Length; i++)
                {
                    // The shift is arithmetic, so a negative offset such as -7 (0xFFF9) is stored
                    // as 0xFF and then 0xF9.
                    Assert.Equal((byte)(values[i] >> 8), bank[2 * i]);
                    Assert.Equal((byte)values[i], bank[2 * i + 1]);
                }
                Assert.Equal(Calculation.Calculate8BitPolynomialCrcWithInversedOutput(bank[..250]), bank[250]);
            }
        }

        [Fact]
        public void WriteRefusesADutyCycleAboveTheMaximumAndAnOffsetOutsideTheLimits()
        {
            var host = new Host();
            host.Model.DutyCycle50Percent.Value = (ushort)(host.Model.DutyCycle50Percent.Max + 1);
            host.Handler.WriteConfiguration();

            Assert.Contains(FeatureSet.CodedLightPwm.PwmDutyCycleValues, Assert.Single(host.Errors));
            // The driver started at zero, so all-zero duty bytes show that none of the duty cycles
            // were written once one of them was refused.
            Assert.All(host.Bank(0, 4, 20), value => Assert.Equal(0, value));

            host = new Host();
            host.Model.Offset70Percent.Parameters[1].Zero.Value = short.MaxValue;
            host.Handler.WriteConfiguration();

            Assert.Contains(FeatureSet.CodedLightPwm.PwmOffsetsValues, Assert.Single(host.Errors));
        }

        [Fact]
        public void ReadFillsTempModelWithWhatWasWritten()
        {
            var host = new Host();
            host.Model.DutyCycle30Percent.Value = 333;
            host.Model.CalibratedLedCurrent.Value = 77;
            host.Model.ReferenceVoltage.Value = 1234;
            host.Model.Offset20Percent.Parameters[4].PlusH.Value = 9;
            host.Model.Offset80Percent.Parameters[0].MinusOne.Value = -9;

            host.Handler.WriteConfiguration();
            host.Handler.ReadConfiguration();

            Assert.Empty(host.Errors);
            Assert.Equal(DutyCycles(host.Model), DutyCycles(host.TempModel));
            Assert.Equal(1234, host.TempModel.ReferenceVoltage.Value);
            // Only the configuration is compared; the enabled state is skipped.
            Assert.True(host.Model.EqualsViewModelFromDevice(host.TempModel, false, true));

            host.Model.Offset90Percent.Parameters[4].Zero.Value = 2;
            // Changing the model after the read breaks the equality, so TempModel does not share
            // its parameters with Model.
            Assert.False(host.Model.EqualsViewModelFromDevice(host.TempModel, false, true));
        }

        /// <summary>
        /// A view model of another type whose dictionary is never filled and whose Clone returns
        /// itself. The test expects Copy from it to throw ArgumentException.
        /// </summary>
        private sealed class OtherModel : FeatureViewModel
        {
            public OtherModel() : base("Other", "Other", 1, null)
            {
            }

            public override void InitializeParameterDictionary()
            {
            }

            public override object Clone()
            {
                return this;
            }
        }

        [Fact]
        public void CopyTakesTheOtherValuesAndNotifiesOnlyWhenDone()
        {
            var model = new Host().Model;
            var source = new Host().Model;
            source.DutyCycle10Percent.Value = 111;
            source.Offset100Percent.Parameters[0].PlusOne.Value = 7;
            var copyDoneAtNotice = new List<bool>();
            // At each notice, records whether the model already equals the source, enabled state
            // included. All true, plus at least one notice, means no notice arrives before the
            // copy is complete.
            model.ViewModelChanged += (sender, enabledChanged) => copyDoneAtNotice.Add(model.EqualsViewModelFromDevice(source, true, true));

            model.Copy(source);

            Assert.True(model.EqualsViewModelFromDevice(source, true, true));
            Assert.NotEmpty(copyDoneAtNotice);
            Assert.All(copyDoneAtNotice, Assert.True);
            Assert.Throws<ArgumentException>(() => model.Copy(new OtherModel()));
        }
    }
}
