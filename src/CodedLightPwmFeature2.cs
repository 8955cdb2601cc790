/*
 * Keeps one in-memory table per coded-light PWM setting and moves values between those tables and
 * a network node through queued reads and writes. The constructor builds the tables and registers
 * each in FeatureData under the same string it uses as the table name. The Send methods validate
 * where they check at all, then queue the matching abstract Write method. The Request methods
 * first clear their table, then queue the matching abstract Read method. The protected Add and
 * Fill helpers append rows to those tables, and ResetCrcs calls the three abstract Reset methods
 * directly rather than through the queue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FeatureGenerics;
using FeatureGenerics.Scripts;
using NetworkLayout;

/// <summary>
/// Derived classes supply the device access by implementing the abstract Read, Write and Reset
/// members, while this base owns the tables and the queuing; the constructor passes null as the
/// second base argument.
/// </summary>
internal abstract class CodedLightPwmFeature2 : FeatureScript
{
    /// <summary>
    /// Dimming levels run in steps of 10 from 10 to 100.
    /// SendOffsets checks offsets against PERCENT10 and PERCENT100, so changing these values
    /// changes which levels it accepts.
    /// </summary>
    private const int PERCENT10 = 10;
    /// <summary>
    /// PERCENT20 to PERCENT90 are used only as the percent argument in the offset Request methods,
    /// because SendOffsets checks with a range plus a modulo test instead of listing each level.
    /// </summary>
    private const int PERCENT20 = 20;
    private const int PERCENT30 = 30;
    private const int PERCENT40 = 40;
    private const int PERCENT50 = 50;
    private const int PERCENT60 = 60;
    private const int PERCENT70 = 70;
    private const int PERCENT80 = 80;
    private const int PERCENT90 = 90;
    private const int PERCENT100 = 100;

    /// <summary>
    /// Every abstract member takes the node from the Send or Request method that queued it, except
    /// the three Reset methods, which take nothing and are reached only through ResetCrcs.
    /// </summary>
    protected abstract void WriteDutyCycles(List<DimmerState> dutyCycles, NetworkNode node);
    protected abstract void ReadDutyCycles(NetworkNode node);
    protected abstract void WriteOffsets(List<CodedLightBuffer> offsets, NetworkNode node);
    /// <summary>
    /// The Request methods pass 10 to 50 to ReadOffsets10To50 and 60 to 100 to ReadOffsets60To100,
    /// so each implementation sees only its own half of the levels.
    /// </summary>
    protected abstract void ReadOffsets10To50(NetworkNode node, int percent);
    protected abstract void ReadOffsets60To100(NetworkNode node, int percent);
    protected abstract void WriteLedCurrent(ushort data, NetworkNode node);
    protected abstract void ReadLedCurrent(NetworkNode node);
    protected abstract void WriteReferenceVoltage(ushort data, NetworkNode node);
    protected abstract void ReadReferenceVoltage(NetworkNode node);
    protected abstract void ReadConfigurationCrc(NetworkNode node);
    protected abstract void ResetConfigurationCrc();
    protected abstract void WriteConfigurationCrc(NetworkNode node);
    protected abstract void ReadCrc10To50(NetworkNode node);
    protected abstract void ResetOffset10To50Crc();
    protected abstract void WriteCrc10To50(NetworkNode node);
    protected abstract void ReadCrc60To100(NetworkNode node);
    protected abstract void ResetOffset60To100Crc();
    protected abstract void WriteCrc60To100(NetworkNode node);

    /// <summary>
    /// Each table key set here is the same key the Request methods clear and the helpers append to,
    /// so renaming a key means changing it in both places.
    /// </summary>
    protected CodedLightPwmFeature2(CommLayer.ICommunicationManager commManager) : base(commManager, null)
    {
        DataTable pwmDutyCycleValues = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmDutyCycleValues);
        // Column order matters here: FillDutyCycleRows adds values by position as Percent then
        // PwmValue, so they must convert to byte then ushort or the row add fails.
        pwmDutyCycleValues.Columns.Add(ResourceStrings.LookupString(6466), typeof(byte));
        pwmDutyCycleValues.Columns.Add(ResourceStrings.LookupString(6522), typeof(ushort));
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmDutyCycleValues, pwmDutyCycleValues);

        DataTable pwmOffsets10Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets10Percent);
        // All ten offset tables get the same five short columns, and AddPwmOffsetDataDac fills
        // them by position, five values per row.
        FillOffsetDataTableColumns(pwmOffsets10Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets10Percent, pwmOffsets10Percent);

        DataTable pwmOffsets20Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets20Percent);
        FillOffsetDataTableColumns(pwmOffsets20Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets20Percent, pwmOffsets20Percent);

        DataTable pwmOffsets30Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets30Percent);
        FillOffsetDataTableColumns(pwmOffsets30Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets30Percent, pwmOffsets30Percent);

        DataTable pwmOffsets40Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets40Percent);
        FillOffsetDataTableColumns(pwmOffsets40Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets40Percent, pwmOffsets40Percent);

        DataTable pwmOffsets50Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets50Percent);
        FillOffsetDataTableColumns(pwmOffsets50Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets50Percent, pwmOffsets50Percent);

        DataTable pwmOffsets60Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets60Percent);
        FillOffsetDataTableColumns(pwmOffsets60Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets60Percent, pwmOffsets60Percent);

        DataTable pwmOffsets70Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets70Percent);
        FillOffsetDataTableColumns(pwmOffsets70Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets70Percent, pwmOffsets70Percent);

        DataTable pwmOffsets80Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets80Percent);
        FillOffsetDataTableColumns(pwmOffsets80Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets80Percent, pwmOffsets80Percent);

        DataTable pwmOffsets90Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets90Percent);
        FillOffsetDataTableColumns(pwmOffsets90Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets90Percent, pwmOffsets90Percent);

        DataTable pwmOffsets100Percent = new DataTable(Utility.FeatureSet.CodedLightPwm.PwmOffsets100Percent);
        FillOffsetDataTableColumns(pwmOffsets100Percent);
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.PwmOffsets100Percent, pwmOffsets100Percent);

        DataTable referenceVoltage = new DataTable(Utility.FeatureSet.CodedLightPwm.ReferenceVoltage);
        // The single column takes the table's own name, and AddReferenceVoltageRow fills it with
        // one ushort per row; the LED current table below follows the same pattern.
        referenceVoltage.Columns.Add(Utility.FeatureSet.CodedLightPwm.ReferenceVoltage, typeof(ushort));
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.ReferenceVoltage, referenceVoltage);

        DataTable calibratedLedCurrent = new DataTable(Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent);
        calibratedLedCurrent.Columns.Add(Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent, typeof(ushort));
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent, calibratedLedCurrent);

        DataTable configurationCrc = new DataTable(Utility.FeatureSet.CodedLightPwm.ConfigurationCrc);
        // The three CRC tables hold a byte column, which matches the byte parameter of their Add
        // helpers.
        configurationCrc.Columns.Add(Utility.FeatureSet.CodedLightPwm.ConfigurationCrc, typeof(byte));
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.ConfigurationCrc, configurationCrc);

        DataTable offset10To50Crc = new DataTable(Utility.FeatureSet.CodedLightPwm.Offset10To50Crc);
        offset10To50Crc.Columns.Add(Utility.FeatureSet.CodedLightPwm.Offset10To50Crc, typeof(byte));
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.Offset10To50Crc, offset10To50Crc);

        DataTable offset60To100Crc = new DataTable(Utility.FeatureSet.CodedLightPwm.Offset60To100Crc);
        offset60To100Crc.Columns.Add(Utility.FeatureSet.CodedLightPwm.Offset60To100Crc, typeof(byte));
        FeatureData.Add(Utility.FeatureSet.CodedLightPwm.Offset60To100Crc, offset60To100Crc);
    }

    /// <summary>
    /// Rejects the whole list if any PwmValue is above the limit from ConstantSource.ig(23),
    /// and then nothing is queued. An empty list passes the check and still queues a write.
    /// </summary>
    internal void SendDutyCycles(List<DimmerState> dutyCycles, NetworkNode node)
    {
        // The check runs when the method is called, before anything is queued, so a bad value
        // raises the exception in the caller rather than inside the queued action; a null list
        // makes Any throw ArgumentNullException here as well.
        if (dutyCycles.Any(dutyCycle => dutyCycle.PwmValue > ConstantSource.ig(23)))
        {
            throw new ArgumentException(string.Format(FeatureGenericStrings.Script_FeatureValueNotWithinRange, ResourceStrings.LookupString(6583), ResourceStrings.LookupString(6560)));
        }
        // The write is tagged with the same key as the duty-cycle read, with Write status to tell
        // the two apart.
        QueueAction(() => WriteDutyCycles(dutyCycles, node),
            Utility.FeatureSet.CodedLightPwm.PwmDutyCycleValues, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestDutyCycles(NetworkNode node)
    {
        // The table is emptied when the read is requested, not when it runs, so rows left from an
        // earlier read don't mix with rows the new read appends through FillDutyCycleRows.
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmDutyCycleValues].Clear();
        QueueAction(() => ReadDutyCycles(node),
            Utility.FeatureSet.CodedLightPwm.PwmDutyCycleValues, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Queues WriteOffsets under PwmOffsetsValues. It differs from QueueOffsetWrite only by
    /// validating first.
    /// </summary>
    internal void SendOffsets(List<CodedLightBuffer> offsetvalues, NetworkNode node)
    {
        // Accepted percents are multiples of 10 from 10 to 100, and the whole list is rejected on
        // the first bad entry.
        if (offsetvalues.Any(offset => offset.Percent < PERCENT10 || offset.Percent > PERCENT100 || offset.Percent % PERCENT10 != 0))
        {
            // For example, Percent 35 fails because 35 % 10 is 5, Percent 0 fails the lower bound,
            // 110 fails the upper bound, and 100 passes all three tests.
            throw new ArgumentException(FeatureCodedLightPwm.Strings.ResourceString26);
        }
        // Writes for every level share the single PwmOffsetsValues tag, while reads use a separate
        // key for each level.
        QueueAction(() => WriteOffsets(offsetvalues, node),
            Utility.FeatureSet.CodedLightPwm.PwmOffsetsValues, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    /// <summary>
    /// Queues the same write as SendOffsets, but with no percent check at all.
    /// </summary>
    internal void QueueOffsetWrite(List<CodedLightBuffer> offsetvalues, NetworkNode node)
    {
        // Because nothing is checked, a percent such as 35 or 110 reaches WriteOffsets unchanged,
        // and a null list is not caught before it is queued.
        QueueAction(() => WriteOffsets(offsetvalues, node),
            Utility.FeatureSet.CodedLightPwm.PwmOffsetsValues, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestOffsets10Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets10Percent].Clear();
        // Each offset Request method pairs a per-level table key with the matching PERCENT
        // constant, so the key and the percent must be changed together.
        QueueAction(() => ReadOffsets10To50(node, PERCENT10),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets10Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets20Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets20Percent].Clear();
        QueueAction(() => ReadOffsets10To50(node, PERCENT20),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets20Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets30Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets30Percent].Clear();
        QueueAction(() => ReadOffsets10To50(node, PERCENT30),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets30Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets40Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets40Percent].Clear();
        QueueAction(() => ReadOffsets10To50(node, PERCENT40),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets40Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets50Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets50Percent].Clear();
        QueueAction(() => ReadOffsets10To50(node, PERCENT50),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets50Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets60Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets60Percent].Clear();
        // Levels 60 to 100 queue ReadOffsets60To100, while levels 10 to 50 queue
        // ReadOffsets10To50. This matches the split of the offset CRCs into 10–50 and 60–100.
        QueueAction(() => ReadOffsets60To100(node, PERCENT60),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets60Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// From 70 to 100 the pattern matches the 60 percent request: the level's own table is cleared
    /// and ReadOffsets60To100 is queued with that level.
    /// </summary>
    internal void RequestOffsets70Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets70Percent].Clear();
        QueueAction(() => ReadOffsets60To100(node, PERCENT70),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets70Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets80Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets80Percent].Clear();
        QueueAction(() => ReadOffsets60To100(node, PERCENT80),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets80Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets90Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets90Percent].Clear();
        QueueAction(() => ReadOffsets60To100(node, PERCENT90),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets90Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void RequestOffsets100Percent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.PwmOffsets100Percent].Clear();
        // 100 is the top level and the last one routed to ReadOffsets60To100.
        QueueAction(() => ReadOffsets60To100(node, PERCENT100),
            Utility.FeatureSet.CodedLightPwm.PwmOffsets100Percent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void SendLedCurrent(ushort data, NetworkNode node)
    {
        // Unlike SendDutyCycles there is no range check, so any ushort from 0 to 65535 is queued;
        // the write uses the same key as RequestCalibratedLedCurrent.
        QueueAction(() => WriteLedCurrent(data, node),
            Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestCalibratedLedCurrent(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent].Clear();
        QueueAction(() => ReadLedCurrent(node),
            Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void SendReferenceVoltage(ushort data, NetworkNode node)
    {
        // Like SendLedCurrent this queues any ushort without a check, under the key the
        // reference-voltage read uses.
        QueueAction(() => WriteReferenceVoltage(data, node),
            Utility.FeatureSet.CodedLightPwm.ReferenceVoltage, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestReferenceVoltage(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.ReferenceVoltage].Clear();
        QueueAction(() => ReadReferenceVoltage(node),
            Utility.FeatureSet.CodedLightPwm.ReferenceVoltage, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void SendConfigurationCrc(NetworkNode node)
    {
        // No value is passed in; whatever WriteConfigurationCrc sends comes from the
        // implementation itself, with only the node supplied here.
        QueueAction(() => WriteConfigurationCrc(node),
            Utility.FeatureSet.CodedLightPwm.ConfigurationCrc, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestConfigurationCrc(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.ConfigurationCrc].Clear();
        // Clearing first leaves the table holding just the byte or bytes the read adds through
        // AddConfigurationCrcRow.
        QueueAction(() => ReadConfigurationCrc(node),
            Utility.FeatureSet.CodedLightPwm.ConfigurationCrc, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void SendCrc10To50(NetworkNode node)
    {
        // This CRC covers the same 10 to 50 group as ReadOffsets10To50, and like the configuration
        // CRC it is written with no value passed in.
        QueueAction(() => WriteCrc10To50(node),
            Utility.FeatureSet.CodedLightPwm.Offset10To50Crc, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestCrc10To50(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.Offset10To50Crc].Clear();
        QueueAction(() => ReadCrc10To50(node),
            Utility.FeatureSet.CodedLightPwm.Offset10To50Crc, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    internal void SendCrc60To100(NetworkNode node)
    {
        // This is the counterpart for the 60 to 100 group, tagged with Offset60To100Crc for both
        // write and read.
        QueueAction(() => WriteCrc60To100(node),
            Utility.FeatureSet.CodedLightPwm.Offset60To100Crc, CommLayerInterface.ReadWriteStatus.Write, node);
    }

    internal void RequestCrc60To100(NetworkNode node)
    {
        FeatureData[Utility.FeatureSet.CodedLightPwm.Offset60To100Crc].Clear();
        QueueAction(() => ReadCrc60To100(node),
            Utility.FeatureSet.CodedLightPwm.Offset60To100Crc, CommLayerInterface.ReadWriteStatus.Read, node);
    }

    /// <summary>
    /// Resets the configuration, 10–50 and 60–100 CRC accumulators, synchronously and in this
    /// fixed order. Unlike the other operations this goes through no QueueAction, so it is not
    /// ordered with respect to writes still waiting in the queue.
    /// </summary>
    internal void ResetCrcs()
    {
        // Because these are direct calls, they run on the calling thread before the method
        // returns, and a throw in one stops the ones after it.
        ResetConfigurationCrc();
        ResetOffset10To50Crc();
        ResetOffset60To100Crc();
    }

    protected void FillDutyCycleRows(List<DimmerState> dutyCycles)
    {
        // The list is appended as given and the table is not cleared here, so callers rely on
        // RequestDutyCycles having cleared it; an empty list adds no rows.
        foreach (var dutyCycle in dutyCycles)
        {
            FeatureData[Utility.FeatureSet.CodedLightPwm.PwmDutyCycleValues].Rows.Add(dutyCycle.Percent, dutyCycle.PwmValue);
        }
    }

    protected void AddOffsetRow(string tableName, CodedLightBuffer offset)
    {
        // tableName should be one of the ten offset keys made in the constructor, because the row
        // layout assumes the five short columns.
        AddPwmOffsetDataDac(tableName, offset);
    }

    protected void AddReferenceVoltageRow(ushort data)
    {
        // Each call appends one row and nothing clears the table here, so two calls after one
        // request leave two rows.
        FeatureData[Utility.FeatureSet.CodedLightPwm.ReferenceVoltage].Rows.Add(data);
    }

    protected void AddLedCurrentRow(ushort data)
    {
        // Same as AddReferenceVoltageRow: one row per call, and clearing is left to
        // RequestCalibratedLedCurrent.
        FeatureData[Utility.FeatureSet.CodedLightPwm.CalibratedLedCurrent].Rows.Add(data);
    }

    protected void AddConfigurationCrcRow(byte data)
    {
        // Each call appends one byte row; RequestConfigurationCrc is the only place in this class
        // that empties the table.
        FeatureData[Utility.FeatureSet.CodedLightPwm.ConfigurationCrc].Rows.Add(data);
    }

    protected void AddCrc10To50Row(byte data)
    {
        // Appends to the 10 to 50 CRC table, which RequestCrc10To50 clears.
        FeatureData[Utility.FeatureSet.CodedLightPwm.Offset10To50Crc].Rows.Add(data);
    }

    protected void AddCrc60To100Row(byte data)
    {
        // Appends to the 60 to 100 CRC table, which RequestCrc60To100 clears.
        FeatureData[Utility.FeatureSet.CodedLightPwm.Offset60To100Crc].Rows.Add(data);
    }

    private static void FillOffsetDataTableColumns(DataTable offsetDataTable)
    {
        // The five columns are named from resource strings and typed as short, and
        // AddPwmOffsetDataDac relies on this exact order when it fills them by index.
        offsetDataTable.Columns.Add(ResourceStrings.LookupString(6534), typeof(short));
        offsetDataTable.Columns.Add(ResourceStrings.LookupString(6559), typeof(short));
        offsetDataTable.Columns.Add(ResourceStrings.LookupString(6516), typeof(short));
        offsetDataTable.Columns.Add(ResourceStrings.LookupString(6538), typeof(short));
        offsetDataTable.Columns.Add(ResourceStrings.LookupString(6497), typeof(short));
    }

    private void AddPwmOffsetDataDac(string tableName, CodedLightBuffer offset)
    {
        // One buffer becomes five rows, one per block from FirstBlock to FifthBlock, each holding
        // indices 0 to 4, so every block needs at least five elements and one buffer fills a 5 by
        // 5 grid; calling twice on the same table gives 10 rows.
        FeatureData[tableName].Rows.Add(offset.FirstBlock[0], offset.FirstBlock[1], offset.FirstBlock[2], offset.FirstBlock[3], offset.FirstBlock[4]);
        FeatureData[tableName].Rows.Add(offset.SecondBlock[0], offset.SecondBlock[1], offset.SecondBlock[2], offset.SecondBlock[3], offset.SecondBlock[4]);
        FeatureData[tableName].Rows.Add(offset.ThirdBlock[0], offset.ThirdBlock[1], offset.ThirdBlock[2], offset.ThirdBlock[3], offset.ThirdBlock[4]);
        FeatureData[tableName].Rows.Add(offset.FourthBlock[0], offset.FourthBlock[1], offset.FourthBlock[2], offset.FourthBlock[3], offset.FourthBlock[4]);
        FeatureData[tableName].Rows.Add(offset.FifthBlock[0], offset.FifthBlock[1], offset.FifthBlock[2], offset.FifthBlock[3], offset.FifthBlock[4]);
    }
}
