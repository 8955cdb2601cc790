// Stand-in for the host SDK's utilities (Utility): the coded-light PWM feature set with its item
// keys, the offset ranges, and the driver's CRC. The host is not part of this project.
using FeatureGenerics.Interfaces;
using SabreTools.Hashing.Checksum;

namespace Utility
{
    public static class FeatureSet
    {
        public static readonly CodedLightPwmFeatureSet CodedLightPwm = new CodedLightPwmFeatureSet();
    }

    public class CodedLightPwmFeatureSet : IFeatures
    {
        public string FeatureId => "CodedLightPwm";
        public string ShortName => "Coded light PWM";

        public string DutyCycle10Percent => nameof(DutyCycle10Percent);
        public string DutyCycle20Percent => nameof(DutyCycle20Percent);
        public string DutyCycle30Percent => nameof(DutyCycle30Percent);
        public string DutyCycle40Percent => nameof(DutyCycle40Percent);
        public string DutyCycle50Percent => nameof(DutyCycle50Percent);
        public string DutyCycle60Percent => nameof(DutyCycle60Percent);
        public string DutyCycle70Percent => nameof(DutyCycle70Percent);
        public string DutyCycle80Percent => nameof(DutyCycle80Percent);
        public string DutyCycle90Percent => nameof(DutyCycle90Percent);
        public string DutyCycle100Percent => nameof(DutyCycle100Percent);
        public string CalibratedLedCurrent => nameof(CalibratedLedCurrent);
        public string ReferenceVoltage => nameof(ReferenceVoltage);
        public string PwmOffsets10Percent => nameof(PwmOffsets10Percent);
        public string PwmOffsets20Percent => nameof(PwmOffsets20Percent);
        public string PwmOffsets30Percent => nameof(PwmOffsets30Percent);
        public string PwmOffsets40Percent => nameof(PwmOffsets40Percent);
        public string PwmOffsets50Percent => nameof(PwmOffsets50Percent);
        public string PwmOffsets60Percent => nameof(PwmOffsets60Percent);
        public string PwmOffsets70Percent => nameof(PwmOffsets70Percent);
        public string PwmOffsets80Percent => nameof(PwmOffsets80Percent);
        public string PwmOffsets90Percent => nameof(PwmOffsets90Percent);
        public string PwmOffsets100Percent => nameof(PwmOffsets100Percent);
        public string PwmOffsetMinusOne => nameof(PwmOffsetMinusOne);
        public string PwmOffsetMinusH => nameof(PwmOffsetMinusH);
        public string PwmOffsetZero => nameof(PwmOffsetZero);
        public string PwmOffsetPlusH => nameof(PwmOffsetPlusH);
        public string PwmOffsetPlusOne => nameof(PwmOffsetPlusOne);
        public string PwmDutyCycleValues => nameof(PwmDutyCycleValues);
        public string PwmOffsetsValues => nameof(PwmOffsetsValues);
        public string ConfigurationCrc => nameof(ConfigurationCrc);
        public string Offset10To50Crc => nameof(Offset10To50Crc);
        public string Offset60To100Crc => nameof(Offset60To100Crc);

        // The script names the columns of its duty-cycle and offset tables with these hidden
        // strings, and the data handler reads the same columns by these keys.
        public string ValueType => ResourceStrings.LookupString(6466);
        public string DutyValue => ResourceStrings.LookupString(6522);
        public string MinusOnePwmOffset => ResourceStrings.LookupString(6534);
        public string MinusHalfPwmOffset => ResourceStrings.LookupString(6559);
        public string ZeroPwmOffest => ResourceStrings.LookupString(6516);
        public string PlusHalfPwmOffset => ResourceStrings.LookupString(6538);
        public string PlusOnePwmOffset => ResourceStrings.LookupString(6497);
    }

    /// <summary>
    /// The offsets' limits, within the ±1000 that the driver script accepts.
    /// </summary>
    public static class DataRangeGenerator
    {
        public const short PwmOffsetMinusOneMin = -300;
        public const short PwmOffsetMinusOneMax = 0;
        public const short PwmOffsetMinusHMin = -300;
        public const short PwmOffsetMinusHMax = 0;
        public const short PwmOffsetZeroMin = -300;
        public const short PwmOffsetZeroMax = 300;
        public const short PwmOffsetPlusHMin = 0;
        public const short PwmOffsetPlusHMax = 300;
        public const short PwmOffsetPlusOneMin = 0;
        public const short PwmOffsetPlusOneMax = 300;
    }

    public static class Calculation
    {
        private static readonly CrcDefinition Crc8InversedOutput = new CrcDefinition { Name = "CRC-8, inverted output", Width = 8, Poly = 0x07, Init = 0x00, XorOut = 0xFF };

        /// <summary>
        /// CRC-8 with polynomial 0x07, starting at 0, whose result is inverted.
        /// </summary>
        public static byte Calculate8BitPolynomialCrcWithInversedOutput(byte[] data)
        {
            return new Crc(Crc8InversedOutput).ComputeHash(data)[0];
        }
    }
}
