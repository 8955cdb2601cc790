/*
 * Reads and writes coded light PWM settings on a network node's memory banks. These settings are
 * duty cycles, LED current, reference voltage and per-percent offset blocks, and each write is
 * bracketed by an unlock and a lock of its bank. Bank ig(24) holds the duty cycles, LED current,
 * reference voltage and a configuration CRC. Offset rows are split between banks ig(25) and
 * ig(26), and each of those has its own CRC byte. Every write also appends the bytes it sends to
 * that bank's accumulator list, so callers must reset the accumulator, do all writes, then write
 * the CRC. Reads pass a callback that decodes the returned bytes and hands rows to base-class
 * Add/Fill methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommLayer;
using CommLayerInterface;
using FeatureGenerics;
using NetworkLayout;

/// <summary>
///   Implements the coded light PWM feature on the device memory banks.
/// </summary>
internal class CodedLightPwmFeature : CodedLightPwmFeature2
{
    /// <summary>
    /// Accumulates every byte written to bank ig(24) since the last ResetConfigurationCrc.
    /// WriteConfigurationCrc computes its checksum over this list in insertion order.
    /// </summary>
    private List<byte> _calculateConfigurationCrc = new List<byte>();
    /// <summary>
    /// Accumulates offset bytes sent to bank ig(25) by WriteOffsetArray. It is cleared only by
    /// ResetOffset10To50Crc.
    /// </summary>
    private List<byte> _calculateOffset10To50Crc = new List<byte>();
    /// <summary>
    /// Accumulates offset bytes sent to bank ig(26) by WriteOffsetArray. It is cleared only by
    /// ResetOffset60To100Crc.
    /// </summary>
    private List<byte> _calculateOffset60To100Crc = new List<byte>();

    public CodedLightPwmFeature(ICommunicationManager commManager) : base(commManager)
    {
    }

    /// <summary>
    /// Lists the three bank ids that every read and write in this class addresses.
    /// </summary>
    public override List<UInt16> UsedMemoryBanks()
    {
        return new List<UInt16> { (UInt16)ConstantSource.ig(24), (UInt16)ConstantSource.ig(25), (UInt16)ConstantSource.ig(26) };
    }

    /// <summary>
    /// Unlocks the bank once, writes each duty cycle in list order, then locks it. Because the
    /// bytes also go into the configuration CRC in list order, the caller's ordering affects the
    /// checksum.
    /// </summary>
    protected override void WriteDutyCycles(List<DimmerState> dutyCycles, NetworkNode node)
    {
        UnlockMemoryBank((UInt16)ConstantSource.ig(24), node);

        foreach (DimmerState dutyCycle in dutyCycles)
        {
            byte[] dutyCycleArray = CalculateMessageArray(dutyCycle.PwmValue);
            _calculateConfigurationCrc.AddRange(dutyCycleArray);

            // Each percent step maps to its own slot of ig(12) bytes, which is the length of a
            // CalculateMessageArray result. The slot starts at base ig(15), and the first step
            // lands on the base itself. Integer division drops any remainder of Percent, and the
            // byte cast truncates an address that grows too large.
            byte address = (byte)(ConstantSource.ig(15) + (dutyCycle.Percent / ConstantSource.ig(4) - ConstantSource.ig(1)) * ConstantSource.ig(12));

            WriteMemoryBank((UInt16)ConstantSource.ig(24), address, dutyCycleArray, node);
        }

        LockMemoryBank((UInt16)ConstantSource.ig(24), node);
    }

    protected override void ReadDutyCycles(NetworkNode node)
    {
        // ProcessDutyCyclesMessage decodes the reply into DimmerState rows.
        ReadMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(15), (byte)ConstantSource.ig(3), ProcessDutyCyclesMessage, node);
    }

    /// <summary>
    /// The bank is chosen by the Percent of the last entry alone. If it is at most ig(2), every
    /// entry goes to bank ig(25); otherwise every entry goes to bank ig(26). An empty list makes
    /// Last() throw before anything is unlocked.
    /// </summary>
    protected override void WriteOffsets(List<CodedLightBuffer> offsets, NetworkNode node)
    {
        if (offsets.Last().Percent <= ConstantSource.ig(2))
        {
            UnlockMemoryBank((UInt16)ConstantSource.ig(25), node);

            foreach (CodedLightBuffer offset in offsets)
            {
                // Rows are ig(2) bytes apart. The five blocks of a row sit at fixed offsets from
                // the row address, and CalculateCodedLightPwmOffsets reads them back from those
                // same offsets.
                byte address = (byte)(ConstantSource.ig(15) + (offset.Percent / ConstantSource.ig(4) - ConstantSource.ig(1)) * ConstantSource.ig(2));

                WriteOffsetArray(offset.FirstBlock, address, (UInt16)ConstantSource.ig(25), node);
                WriteOffsetArray(offset.SecondBlock, (byte)(address + ConstantSource.ig(4)), (UInt16)ConstantSource.ig(25), node);
                WriteOffsetArray(offset.ThirdBlock, (byte)(address + ConstantSource.ig(3)), (UInt16)ConstantSource.ig(25), node);
                WriteOffsetArray(offset.FourthBlock, (byte)(address + ConstantSource.ig(5)), (UInt16)ConstantSource.ig(25), node);
                WriteOffsetArray(offset.FifthBlock, (byte)(address + ConstantSource.ig(6)), (UInt16)ConstantSource.ig(25), node);
            }

            LockMemoryBank((UInt16)ConstantSource.ig(25), node);
        }
        else
        {
            UnlockMemoryBank((UInt16)ConstantSource.ig(26), node);

            foreach (CodedLightBuffer offset in offsets)
            {
                // Subtracting ig(17) instead of ig(1) makes the upper percent range restart at the
                // bank's base address, since it lives in its own bank.
                byte address = (byte)(ConstantSource.ig(15) + (offset.Percent / ConstantSource.ig(4) - ConstantSource.ig(17)) * ConstantSource.ig(2));

                WriteOffsetArray(offset.FirstBlock, address, (UInt16)ConstantSource.ig(26), node);
                WriteOffsetArray(offset.SecondBlock, (byte)(address + ConstantSource.ig(4)), (UInt16)ConstantSource.ig(26), node);
                WriteOffsetArray(offset.ThirdBlock, (byte)(address + ConstantSource.ig(3)), (UInt16)ConstantSource.ig(26), node);
                WriteOffsetArray(offset.FourthBlock, (byte)(address + ConstantSource.ig(5)), (UInt16)ConstantSource.ig(26), node);
                WriteOffsetArray(offset.FifthBlock, (byte)(address + ConstantSource.ig(6)), (UInt16)ConstantSource.ig(26), node);
            }

            LockMemoryBank((UInt16)ConstantSource.ig(26), node);
        }
    }

    /// <summary>
    /// Reads one row of ig(2) bytes at the address WriteOffsets used for this percent. The exact
    /// percent then picks the callback, so the decoded row is filed under the right FeatureSet key.
    /// </summary>
    protected override void ReadOffsets10To50(NetworkNode node, int percent)
    {
        byte length = (byte)ConstantSource.ig(2);
        byte address = (byte)(ConstantSource.ig(15) + (percent / ConstantSource.ig(4) - ConstantSource.ig(1)) * length);

        // The outer test first separates percents up to ig(3) and then matches them exactly.
        // Larger percents fall through to the remaining equality tests.
        if (percent <= ConstantSource.ig(3))
        {
            if (percent == ConstantSource.ig(4))
            {
                ReadMemoryBank((UInt16)ConstantSource.ig(25), address, length, ProcessOffsets10PercentMessage, node);
            }
            else if (percent == ConstantSource.ig(3))
            {
                ReadMemoryBank((UInt16)ConstantSource.ig(25), address, length, ProcessOffsets20PercentMessage, node);
            }
        }
        else if (percent == ConstantSource.ig(5))
        {
            ReadMemoryBank((UInt16)ConstantSource.ig(25), address, length, ProcessOffsets30PercentMessage, node);
        }
        else if (percent == ConstantSource.ig(6))
        {
            ReadMemoryBank((UInt16)ConstantSource.ig(25), address, length, ProcessOffsets40PercentMessage, node);
        }
        else if (percent == ConstantSource.ig(2))
        {
            ReadMemoryBank((UInt16)ConstantSource.ig(25), address, length, ProcessOffsets50PercentMessage, node);
        }
    }

    /// <summary>
    /// Mirrors ReadOffsets10To50 for bank ig(26), using the same row address rule that WriteOffsets
    /// applies to that bank.
    /// </summary>
    protected override void ReadOffsets60To100(NetworkNode node, int percent)
    {
        byte length = (byte)ConstantSource.ig(2);
        byte address = (byte)(ConstantSource.ig(15) + (percent / ConstantSource.ig(4) - ConstantSource.ig(17)) * length);

        // As in ReadOffsets10To50, a percent that matches no branch produces no read and no row.
        if (percent <= ConstantSource.ig(7))
        {
            if (percent == ConstantSource.ig(8))
            {
                ReadMemoryBank((UInt16)ConstantSource.ig(26), address, length, ProcessOffsets60PercentMessage, node);
            }
            else if (percent == ConstantSource.ig(7))
            {
                ReadMemoryBank((UInt16)ConstantSource.ig(26), address, length, ProcessOffsets70PercentMessage, node);
            }
        }
        else if (percent == ConstantSource.ig(9))
        {
            ReadMemoryBank((UInt16)ConstantSource.ig(26), address, length, ProcessOffsets80PercentMessage, node);
        }
        else if (percent == ConstantSource.ig(10))
        {
            ReadMemoryBank((UInt16)ConstantSource.ig(26), address, length, ProcessOffsets90PercentMessage, node);
        }
        else if (percent == ConstantSource.ig(11))
        {
            ReadMemoryBank((UInt16)ConstantSource.ig(26), address, length, ProcessOffsets100PercentMessage, node);
        }
    }

    /// <summary>
    /// Encodes the value into ig(12) bytes and stores it at a fixed address ig(27) in bank ig(24).
    /// The bytes are added to the configuration CRC, so this must run before WriteConfigurationCrc.
    /// </summary>
    protected override void WriteLedCurrent(ushort data, NetworkNode node)
    {
        byte[] dataArray = CalculateMessageArray(data);

        UnlockMemoryBank((UInt16)ConstantSource.ig(24), node);

        _calculateConfigurationCrc.AddRange(dataArray);

        WriteMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(27), dataArray, node);

        LockMemoryBank((UInt16)ConstantSource.ig(24), node);
    }

    protected override void ReadLedCurrent(NetworkNode node)
    {
        // Reads back the ig(12) bytes written by WriteLedCurrent. ProcessLedCurrentMessage then
        // reassembles them into one value.
        ReadMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(27), (byte)ConstantSource.ig(12), ProcessLedCurrentMessage, node);
    }

    /// <summary>
    /// Stores the encoded value at fixed address ig(28) in bank ig(24), alongside the LED current.
    /// </summary>
    protected override void WriteReferenceVoltage(ushort data, NetworkNode node)
    {
        byte[] dataArray = CalculateMessageArray(data);

        UnlockMemoryBank((UInt16)ConstantSource.ig(24), node);

        // Also counts toward the configuration CRC, so the same ordering rule applies as for the
        // LED current.
        _calculateConfigurationCrc.AddRange(dataArray);

        WriteMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(28), dataArray, node);

        LockMemoryBank((UInt16)ConstantSource.ig(24), node);
    }
    protected override void ReadReferenceVoltage(NetworkNode node)
    {
        ReadMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(28), (byte)ConstantSource.ig(12), ProcessReferenceVoltageMessage, node);
    }

    /// <summary>
    /// Reads the single stored CRC byte at address ig(29). The read does not recompute or compare
    /// the checksum; it only adds a row.
    /// </summary>
    protected override void ReadConfigurationCrc(NetworkNode node)
    {
        ReadMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(29), (byte)ConstantSource.ig(1), ProcessConfigurationCrcMessage, node);
    }

    /// <summary>
    /// Starts a fresh list instead of clearing the old one. Bytes collected before this call no
    /// longer count toward the next WriteConfigurationCrc.
    /// </summary>
    protected override void ResetConfigurationCrc()
    {
        _calculateConfigurationCrc = new List<byte>();
    }

    protected override void WriteConfigurationCrc(NetworkNode node)
    {
        // The checksum covers every byte gathered since the last reset. It must be written after
        // all duty cycle, LED current and reference voltage writes, or the stored value will not
        // match the bank contents.
        byte configurationCrcCheck = Utility.Calculation.Calculate8BitPolynomialCrcWithInversedOutput(_calculateConfigurationCrc.ToArray());

        // The checksum is computed before the bank is unlocked. It is then written as a
        // one-element array because WriteMemoryBank takes a byte array.
        UnlockMemoryBank((UInt16)ConstantSource.ig(24), node);

        byte[] crc = new byte[ConstantSource.ig(1)];

        crc[ConstantSource.ig(0)] = configurationCrcCheck;

        WriteMemoryBank((UInt16)ConstantSource.ig(24), (byte)ConstantSource.ig(29), crc, node);

        LockMemoryBank((UInt16)ConstantSource.ig(24), node);
    }

    protected override void ReadCrc10To50(NetworkNode node)
    {
        ReadMemoryBank((UInt16)ConstantSource.ig(25), (byte)ConstantSource.ig(30), (byte)ConstantSource.ig(1), ProcessCrc10To50Message, node);
    }

    protected override void ResetOffset10To50Crc()
    {
        _calculateOffset10To50Crc = new List<byte>();
    }

    /// <summary>
    /// Same pattern as WriteConfigurationCrc, but over the bank ig(25) offset bytes, with the
    /// result written at address ig(30). It only covers blocks that passed WriteOffsetArray's range
    /// check.
    /// </summary>
    protected override void WriteCrc10To50(NetworkNode node)
    {
        byte offset10To50CrcCheck = Utility.Calculation.Calculate8BitPolynomialCrcWithInversedOutput(_calculateOffset10To50Crc.ToArray());

        UnlockMemoryBank((UInt16)ConstantSource.ig(25), node);

        byte[] crc = new byte[ConstantSource.ig(1)];

        crc[ConstantSource.ig(0)] = offset10To50CrcCheck;

        WriteMemoryBank((UInt16)ConstantSource.ig(25), (byte)ConstantSource.ig(30), crc, node);

        LockMemoryBank((UInt16)ConstantSource.ig(25), node);
    }

    protected override void ReadCrc60To100(NetworkNode node)
    {
        // Both offset banks keep their CRC at the same address ig(30); only the bank id differs.
        ReadMemoryBank((UInt16)ConstantSource.ig(26), (byte)ConstantSource.ig(30), (byte)ConstantSource.ig(1), ProcessCrc60To100Message, node);
    }

    protected override void ResetOffset60To100Crc()
    {
        _calculateOffset60To100Crc = new List<byte>();
    }

    /// <summary>
    /// Writes the checksum of the offset bytes accumulated for bank ig(26) since
    /// ResetOffset60To100Crc.
    /// </summary>
    protected override void WriteCrc60To100(NetworkNode node)
    {
        byte offset60To100CrcCheck = Utility.Calculation.Calculate8BitPolynomialCrcWithInversedOutput(_calculateOffset60To100Crc.ToArray());

        UnlockMemoryBank((UInt16)ConstantSource.ig(26), node);

        byte[] crc = new byte[ConstantSource.ig(1)];

        crc[ConstantSource.ig(0)] = offset60To100CrcCheck;

        WriteMemoryBank((UInt16)ConstantSource.ig(26), (byte)ConstantSource.ig(30), crc, node);

        LockMemoryBank((UInt16)ConstantSource.ig(26), node);
    }

    /// <summary>
    /// Splits a 16-bit value into two bytes. The first byte holds the value shifted right by
    /// ig(19), masked with ig(31); the second holds the value masked with ig(31). The read
    /// callbacks reverse this by shifting the first byte left by ig(19) and adding the second.
    /// </summary>
    private static byte[] CalculateMessageArray(UInt16 data)
    {
        byte[] message = new byte[ConstantSource.ig(12)];
        message[ConstantSource.ig(0)] = (byte)(data >> ConstantSource.ig(19) & ConstantSource.ig(31));
        message[ConstantSource.ig(1)] = (byte)(data & ConstantSource.ig(31));

        return message;
    }

    /// <summary>
    /// Packs five values of a block into ig(4) bytes, two bytes per value in the same layout as
    /// CalculateMessageArray. It records the bytes in the matching bank's CRC accumulator and
    /// writes them at the given address.
    /// </summary>
    private void WriteOffsetArray(short[] data, byte address, UInt16 memoryBank, NetworkNode node)
    {
        // Every value in the block is range-checked before any byte goes into a CRC accumulator or
        // the bank. A rejected block therefore leaves no partial data for that block, and locks the
        // bank that WriteOffsets unlocked, since the throw skips its LockMemoryBank.
        if (data.Any(value => value > ConstantSource.ig(32) || value < ConstantSource.ig(33)))
        {
            LockMemoryBank(memoryBank, node);
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, ResourceStrings.LookupString(6616), ResourceStrings.LookupString(6609)));
        }

        byte[] message = new byte[ConstantSource.ig(4)];
        // Only the elements at indices ig(0), ig(1), ig(12), ig(14) and ig(15) of the block are
        // packed. Each fills two consecutive message positions.
        message[ConstantSource.ig(0)] = (byte)(data[ConstantSource.ig(0)] >> ConstantSource.ig(19) & ConstantSource.ig(31));
        message[ConstantSource.ig(1)] = (byte)(data[ConstantSource.ig(0)] & ConstantSource.ig(31));
        message[ConstantSource.ig(12)] = (byte)(data[ConstantSource.ig(1)] >> ConstantSource.ig(19) & ConstantSource.ig(31));
        message[ConstantSource.ig(14)] = (byte)(data[ConstantSource.ig(1)] & ConstantSource.ig(31));
        message[ConstantSource.ig(15)] = (byte)(data[ConstantSource.ig(12)] >> ConstantSource.ig(19) & ConstantSource.ig(31));
        message[ConstantSource.ig(13)] = (byte)(data[ConstantSource.ig(12)] & ConstantSource.ig(31));
        message[ConstantSource.ig(17)] = (byte)(data[ConstantSource.ig(14)] >> ConstantSource.ig(19) & ConstantSource.ig(31));
        message[ConstantSource.ig(18)] = (byte)(data[ConstantSource.ig(14)] & ConstantSource.ig(31));
        message[ConstantSource.ig(19)] = (byte)(data[ConstantSource.ig(15)] >> ConstantSource.ig(19) & ConstantSource.ig(31));
        message[ConstantSource.ig(20)] = (byte)(data[ConstantSource.ig(15)] & ConstantSource.ig(31));

        // A bank id other than ig(25) or ig(26) is still written but is not added to any CRC list.
        if (memoryBank == ConstantSource.ig(25))
        {
            _calculateOffset10To50Crc.AddRange(message);
        }
        else if (memoryBank == ConstantSource.ig(26))
        {
            _calculateOffset60To100Crc.AddRange(message);
        }

        WriteMemoryBank(memoryBank, address, message, node);
    }

    /// <summary>
    /// Decodes ig(4) entries, each taking ig(12) bytes, from the start of the reply. The percent
    /// label j·ig(4)+ig(4) inverts the slot formula in WriteDutyCycles, so entry j=0 gets percent
    /// ig(4) and maps back to the base slot.
    /// </summary>
    private void ProcessDutyCyclesMessage(CommunicationMessage message)
    {
        int index = ConstantSource.ig(0);
        int count = ConstantSource.ig(4);
        List<DimmerState> dutyCycles = new List<DimmerState>();
        for (int j = ConstantSource.ig(0); j < count; j += ConstantSource.ig(1))
        {
            UInt16 pwmValue = (UInt16)((message.Data[index] << ConstantSource.ig(19)) + message.Data[ConstantSource.ig(1) + index]);
            // The percent is cast to byte, so a label that is too large would wrap.
            DimmerState dutyCycle = new DimmerState((byte)(j * ConstantSource.ig(4) + ConstantSource.ig(4)))
            {
                PwmValue = pwmValue
            };
            dutyCycles.Add(dutyCycle);
            index += ConstantSource.ig(12);
        }

        FillDutyCycleRows(dutyCycles);
    }

    private void ProcessOffsets10PercentMessage(CommunicationMessage message)
    {
        // Each per-percent handler differs only in the percent it stamps on the buffer and the
        // FeatureSet key it files the row under.
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(4));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets10Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets20PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(3));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets20Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets30PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(5));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets30Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets40PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(6));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets40Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets50PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(2));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets50Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets60PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(8));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets60Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets70PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(7));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets70Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets80PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(9));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets80Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets90PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(10));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets90Percent, codedLightPwmOffsets);
    }

    private void ProcessOffsets100PercentMessage(CommunicationMessage message)
    {
        CodedLightBuffer codedLightPwmOffsets = CalculateCodedLightPwmOffsets(message, ConstantSource.ig(11));
        AddOffsetRow(Utility.FeatureSet.CodedLightPwm.PwmOffsets100Percent, codedLightPwmOffsets);
    }

    /// <summary>
    /// Builds the five blocks from the same relative offsets that WriteOffsets uses when writing a
    /// row. The offset variable is always zero here, so the blocks start at the beginning of the
    /// reply data.
    /// </summary>
    private CodedLightBuffer CalculateCodedLightPwmOffsets(CommunicationMessage message, int percent)
    {
        int offset = ConstantSource.ig(0);

        short[] calculatedMessageOne = CalculateArray(message, offset);
        short[] calculatedMessageTwo = CalculateArray(message, offset + ConstantSource.ig(4));
        short[] calculatedMessageThree = CalculateArray(message, offset + ConstantSource.ig(3));
        short[] calculatedMessageFour = CalculateArray(message, offset + ConstantSource.ig(5));
        short[] calculatedMessageFive = CalculateArray(message, offset + ConstantSource.ig(6));

        return new CodedLightBuffer((byte)percent)
        {
            FirstBlock = calculatedMessageOne,
            SecondBlock = calculatedMessageTwo,
            ThirdBlock = calculatedMessageThree,
            FourthBlock = calculatedMessageFour,
            FifthBlock = calculatedMessageFive
        };
    }

    /// <summary>
    /// Decodes ig(13) values from consecutive ig(12)-byte pairs starting at index. Each value is
    /// the first byte shifted left by ig(19), plus the next byte. The cast to short means a
    /// combined value beyond the short range wraps to a negative number.
    /// </summary>
    private short[] CalculateArray(CommunicationMessage message, int index)
    {
        short[] calculatedMessage = new short[ConstantSource.ig(13)];
        int i = index;

        for (int messageDataIndex = ConstantSource.ig(0); messageDataIndex < ConstantSource.ig(13); messageDataIndex += ConstantSource.ig(1))
        {
            calculatedMessage[messageDataIndex] = (short)((message.Data[i] << ConstantSource.ig(19)) + message.Data[i + ConstantSource.ig(1)]);
            i += ConstantSource.ig(12);
        }

        return calculatedMessage;
    }

    private void ProcessReferenceVoltageMessage(CommunicationMessage message)
    {
        // Reassembles the two bytes produced by CalculateMessageArray for the reference voltage.
        UInt16 referenceVoltage = (UInt16)((message.Data[ConstantSource.ig(0)] << ConstantSource.ig(19)) + message.Data[ConstantSource.ig(1)]);

        AddReferenceVoltageRow(referenceVoltage);
    }

    private void ProcessLedCurrentMessage(CommunicationMessage message)
    {
        UInt16 ledCurrent = (UInt16)((message.Data[ConstantSource.ig(0)] << ConstantSource.ig(19)) + message.Data[ConstantSource.ig(1)]);

        AddLedCurrentRow(ledCurrent);
    }

    private void ProcessConfigurationCrcMessage(CommunicationMessage message)
    {
        // The CRC reply is a single byte and is passed on unchanged; the same holds for both
        // offset CRC handlers below.
        AddConfigurationCrcRow(message.Data[ConstantSource.ig(0)]);
    }

    private void ProcessCrc10To50Message(CommunicationMessage message)
    {
        AddCrc10To50Row(message.Data[ConstantSource.ig(0)]);
    }

    private void ProcessCrc60To100Message(CommunicationMessage message)
    {
        AddCrc60To100Row(message.Data[ConstantSource.ig(0)]);
    }
}
