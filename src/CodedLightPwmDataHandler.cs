/*
 * Moves coded-light PWM configuration between three places: a FeatureData structure of named
 * DataTables, the feature's view model, and a device script. SetFeatureData turns loaded
 * FeatureData into a validated clone of Model, and GetFeatureData turns Model into thirteen named
 * tables, the same thirteen keys IsDataExistentAndValid demands on load. ReadConfiguration asks
 * the script for each item, and HandleFeatureDataReceived writes each arriving table into
 * TempModel by feature name. WriteConfiguration sends Model's values. Shared helpers convert
 * between tables and model: duty cycles keyed by a ValueType of 10 to 100, and offsets stored as
 * rows of five short values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using FeatureCodedLightPwm;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.ViewModel;
using Utility;

/// <summary>
/// Model is the source for saving and writing, and it also supplies the template container for
/// every offset rebuild; TempModel only receives values read back from the device through
/// HandleFeatureDataReceived.
/// </summary>
internal class CodedLightPwmDataHandler : FeatureDataHandlerBase, IFileDataHandler {
    /// <summary>
    /// Passes FeatureSet.CodedLightPwm to the base class as this handler's feature identity.
    /// </summary>
    public CodedLightPwmDataHandler(FeatureViewModel viewModel) : base(viewModel, FeatureSet.CodedLightPwm) {
    }

    /// <summary>
    /// Hides the base property with a cast, so every access fails with an invalid cast if the base
    /// model is not CodedLightPwmViewModelData.
    /// </summary>
    private new CodedLightPwmViewModelData Model => (CodedLightPwmViewModelData) base.Model;

    /// <summary>
    /// Same cast as Model, applied to the model that device reads fill.
    /// </summary>
    private new CodedLightPwmViewModelData TempModel => (CodedLightPwmViewModelData) base.TempModel;

    public FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration) {
        // The guard checks only that the thirteen item keys exist, not their rows or cell types.
        // On failure the message names FeatureId, no technical description is passed, and null is
        // returned, so callers must handle a null view model.
        if (!IsDataExistentAndValid(data)) {
            var errorMessage = string.Format(FeatureGenericStrings.DataHandler_Error_WhileLoadingFeatureValues, FeatureId);
            const string technicalErrorDescription = null;
            InvokeErrorMessage(errorMessage, technicalErrorDescription);

            return null;

        }
        // Works on a clone so Model is not edited while loading. When allowLoadingConfiguration is
        // false, the result is just this clone after Validate, with no file values applied.
        var viewModel = (CodedLightPwmViewModelData) Model.Clone();

        if (allowLoadingConfiguration) {
            // These indexer lookups rely on the guard above having found each key.
            var dutyCyclesItemData = data.ItemData[FeatureSet.CodedLightPwm.PwmDutyCycleValues];
            var ledCurrentItemData = data.ItemData[FeatureSet.CodedLightPwm.CalibratedLedCurrent];
            var voltageItemData = data.ItemData[FeatureSet.CodedLightPwm.ReferenceVoltage];

            // Duty-cycle levels absent from the table keep the values they had in the cloned
            // model.
            SetDutyCycles(viewModel, dutyCyclesItemData.FeatureData);
            // Rows[0] needs at least one row. The unboxing cast needs the cell to hold a ushort
            // exactly, so an int 500 in an object-typed column fails the cast even though the
            // value fits.
            viewModel.CalibratedLedCurrent.Value = (ushort) ledCurrentItemData.FeatureData.Rows[0][FeatureSet.CodedLightPwm.CalibratedLedCurrent];
            viewModel.ReferenceVoltage.Value = (ushort) voltageItemData.FeatureData.Rows[0][FeatureSet.CodedLightPwm.ReferenceVoltage];
            // Each offset container is rebuilt from a fresh clone of Model's container and then
            // copied into the view model's container. The ten lines differ only in the percent
            // level.
            viewModel.Offset10Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset10Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets10Percent].FeatureData));
            viewModel.Offset20Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset20Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets20Percent].FeatureData));
            viewModel.Offset30Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset30Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets30Percent].FeatureData));
            viewModel.Offset40Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset40Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets40Percent].FeatureData));
            viewModel.Offset50Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset50Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets50Percent].FeatureData));
            viewModel.Offset60Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset60Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets60Percent].FeatureData));
            viewModel.Offset70Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset70Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets70Percent].FeatureData));
            viewModel.Offset80Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset80Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets80Percent].FeatureData));
            viewModel.Offset90Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset90Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets90Percent].FeatureData));
            viewModel.Offset100Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset100Percent.Clone(), data.ItemData[FeatureSet.CodedLightPwm.PwmOffsets100Percent].FeatureData));
        }
        // Validate runs on both paths, so the returned model carries its validation state whether
        // or not values were loaded.
        viewModel.Validate();
        return viewModel;
    }

    public FeatureData GetFeatureData(bool allowSaving) {
        // The header is built before the validity check, so an invalid model still returns a
        // FeatureData with id, extension and version but no items, not null. The same empty result
        // comes back when allowSaving is false.
        var featureData = new FeatureData(FeatureId, Model.FeatureIdExtension, Model.FeatureVersion);
        if (!Model.IsValid) {
            var errorMessage = string.Format(FeatureGenericStrings.DataHandler_Error_FeatureDataIsInvalid, FeatureId);
            const string technicalErrorDescription = null;
            InvokeErrorMessage(errorMessage, technicalErrorDescription);

            return featureData;
        }

        if (allowSaving) {
            
            // Each table is named after its item name, and that name is also the ItemData key
            // below.
            var dutyCyclesData = DutyCycleData();
            var ledCurrentData = new DataTable(FeatureSet.CodedLightPwm.CalibratedLedCurrent);
            // A ushort column matches the (ushort) unboxing that SetFeatureData applies on load;
            // another column type would make loading fail the cast.
            ledCurrentData.Columns.Add(FeatureSet.CodedLightPwm.CalibratedLedCurrent, typeof(ushort));
            ledCurrentData.Rows.Add(Model.CalibratedLedCurrent.Value);
            
            var voltageData = new DataTable(FeatureSet.CodedLightPwm.ReferenceVoltage);
            voltageData.Columns.Add(FeatureSet.CodedLightPwm.ReferenceVoltage, typeof(ushort));
            voltageData.Rows.Add(Model.ReferenceVoltage.Value);
            // Ten offset tables follow, one per level, each holding as many rows as its container
            // has entries.
            var offset10Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets10Percent, Model.Offset10Percent);
            var offset20Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets20Percent, Model.Offset20Percent);
            var offset30Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets30Percent, Model.Offset30Percent);
            var offset40Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets40Percent, Model.Offset40Percent);
            var offset50Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets50Percent, Model.Offset50Percent);
            var offset60Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets60Percent, Model.Offset60Percent);
            var offset70Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets70Percent, Model.Offset70Percent);
            var offset80Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets80Percent, Model.Offset80Percent);
            var offset90Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets90Percent, Model.Offset90Percent);
            var offset100Data = CreateOffsetDataTable(FeatureSet.CodedLightPwm.PwmOffsets100Percent, Model.Offset100Percent);
            
            var dutyCyclesItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmDutyCycleValues, FeatureData = dutyCyclesData,};
            var ledCurrentItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.CalibratedLedCurrent, FeatureData = ledCurrentData,};
            var referenceVoltageItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.ReferenceVoltage, FeatureData = voltageData,};
            var offset10ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets10Percent, FeatureData = offset10Data,};
            var offset20ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets20Percent, FeatureData = offset20Data,};
            var offset30ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets30Percent, FeatureData = offset30Data,};
            var offset40ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets40Percent, FeatureData = offset40Data,};
            var offset50ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets50Percent, FeatureData = offset50Data,};
            var offset60ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets60Percent, FeatureData = offset60Data,};
            var offset70ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets70Percent, FeatureData = offset70Data,};
            var offset80ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets80Percent, FeatureData = offset80Data,};
            var offset90ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets90Percent, FeatureData = offset90Data,};
            var offset100ItemData = new FeatureItemData {ItemName = FeatureSet.CodedLightPwm.PwmOffsets100Percent, FeatureData = offset100Data,};


            // These thirteen keys are exactly the ones IsDataExistentAndValid requires, so saved
            // data passes the load check. The three CRC names are neither saved here nor required
            // there. Adding an item on one side only breaks that match.
            featureData.ItemData.Add(dutyCyclesItemData.ItemName, dutyCyclesItemData);
            featureData.ItemData.Add(ledCurrentItemData.ItemName, ledCurrentItemData);
            featureData.ItemData.Add(referenceVoltageItemData.ItemName, referenceVoltageItemData);
            featureData.ItemData.Add(offset10ItemData.ItemName, offset10ItemData);
            featureData.ItemData.Add(offset20ItemData.ItemName, offset20ItemData);
            featureData.ItemData.Add(offset30ItemData.ItemName, offset30ItemData);
            featureData.ItemData.Add(offset40ItemData.ItemName, offset40ItemData);
            featureData.ItemData.Add(offset50ItemData.ItemName, offset50ItemData);
            featureData.ItemData.Add(offset60ItemData.ItemName, offset60ItemData);
            featureData.ItemData.Add(offset70ItemData.ItemName, offset70ItemData);
            featureData.ItemData.Add(offset80ItemData.ItemName, offset80ItemData);
            featureData.ItemData.Add(offset90ItemData.ItemName, offset90ItemData);
            featureData.ItemData.Add(offset100ItemData.ItemName, offset100ItemData);
        }

        return featureData;
    }
    public bool IsDataValidForSaving() {
        return Model.IsValid;
    }

    public override void ReadConfiguration() {
        // The cast fails if Script is not CodedLightPwmFeature2.
        var script = (CodedLightPwmFeature2) Script;
        // Each request is paired with a feature name. The thirteen data names match branches in
        // HandleFeatureDataReceived. The three CRC names have no branch there, so data arriving
        // under them leaves TempModel unchanged.
        ExecuteReadWriteFunction(() => script.RequestDutyCycles(this.ReadNode), FeatureSet.CodedLightPwm.PwmDutyCycleValues);
        ExecuteReadWriteFunction(() => script.RequestCalibratedLedCurrent(this.ReadNode), FeatureSet.CodedLightPwm.CalibratedLedCurrent);
        ExecuteReadWriteFunction(() => script.RequestReferenceVoltage(this.ReadNode), FeatureSet.CodedLightPwm.ReferenceVoltage);
        ExecuteReadWriteFunction(() => script.RequestConfigurationCrc(this.ReadNode), FeatureSet.CodedLightPwm.ConfigurationCrc);
        ExecuteReadWriteFunction(() => script.RequestOffsets10Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets10Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets20Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets20Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets30Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets30Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets40Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets40Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets50Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets50Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets60Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets60Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets70Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets70Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets80Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets80Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets90Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets90Percent);
        ExecuteReadWriteFunction(() => script.RequestOffsets100Percent(this.ReadNode), FeatureSet.CodedLightPwm.PwmOffsets100Percent);
        ExecuteReadWriteFunction(() => script.RequestCrc10To50(this.ReadNode), FeatureSet.CodedLightPwm.Offset10To50Crc);
        ExecuteReadWriteFunction(() => script.RequestCrc60To100(this.ReadNode), FeatureSet.CodedLightPwm.Offset60To100Crc);
    }

    /// <summary>
    /// ResetCrcs runs before any value is sent. The three CRC sends come last, after the data they
    /// cover, so moving a data write below them changes what the device has received
    /// when each CRC arrives.
    /// </summary>
    public override void WriteConfiguration() {
        // Same script cast as ReadConfiguration.
        var script = (CodedLightPwmFeature2) Script;
        script.ResetCrcs();
        // The argument lists are built inside the lambdas, so Model is read when each delegate
        // runs, not when WriteConfiguration starts. The reference voltage is sent before the LED
        // current, the opposite of the read order.
        ExecuteReadWriteFunction(() => script.SendDutyCycles(GetDutyCycleStates(), this.WriteNode), FeatureSet.CodedLightPwm.PwmDutyCycleValues);
        ExecuteReadWriteFunction(() => script.SendReferenceVoltage(Model.ReferenceVoltage.Value, this.WriteNode), FeatureSet.CodedLightPwm.ReferenceVoltage);
        ExecuteReadWriteFunction(() => script.SendLedCurrent(Model.CalibratedLedCurrent.Value, this.WriteNode), FeatureSet.CodedLightPwm.CalibratedLedCurrent);
        // Both offset halves are tagged PwmOffsetsValues rather than the per-level names. Levels
        // 10 to 50 go through SendOffsets and 60 to 100 through QueueOffsetWrite, and building
        // either list needs at least five entries in every container.
        ExecuteReadWriteFunction(() => script.SendOffsets(GetOffsets10To50(), this.WriteNode), FeatureSet.CodedLightPwm.PwmOffsetsValues);
        ExecuteReadWriteFunction(() => script.QueueOffsetWrite(GetOffsets60To100(), this.WriteNode), FeatureSet.CodedLightPwm.PwmOffsetsValues);
        ExecuteReadWriteFunction(() => script.SendConfigurationCrc(this.WriteNode), FeatureSet.CodedLightPwm.ConfigurationCrc);
        ExecuteReadWriteFunction(() => script.SendCrc10To50(this.WriteNode), FeatureSet.CodedLightPwm.Offset10To50Crc);
        ExecuteReadWriteFunction(() => script.SendCrc60To100(this.WriteNode), FeatureSet.CodedLightPwm.Offset60To100Crc);
    }

    public override void HandleFeatureDataReceived(string featureName) {
        // Looks up the received table by the same name that selects the branch below.
        var readData = Script.GetData(featureName);
        if (featureName == FeatureSet.CodedLightPwm.PwmDutyCycleValues) {
            // Copying before renaming leaves the script's own table and its name untouched.
            var dutyCyclesData = readData.Copy();
            dutyCyclesData.TableName = featureName;
            // Device values land in TempModel only; Model keeps its values.
            SetDutyCycles(TempModel, dutyCyclesData);
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.CalibratedLedCurrent) {
            // Like the file load, this needs a first row whose cell is a boxed ushort.
            TempModel.CalibratedLedCurrent.Value = (ushort)readData.Rows[0][FeatureSet.CodedLightPwm.CalibratedLedCurrent];
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.ReferenceVoltage) {
            TempModel.ReferenceVoltage.Value = (ushort)readData.Rows[0][FeatureSet.CodedLightPwm.ReferenceVoltage];
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets10Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            // The template comes from Model, not TempModel, so the container's non-entry settings
            // follow Model while its entries come from the device table.
            TempModel.Offset10Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset10Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets20Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset20Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset20Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets30Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset30Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset30Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets40Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset40Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset40Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets50Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset50Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset50Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets60Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset60Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset60Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets70Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset70Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset70Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets80Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset80Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset80Percent.Clone(), offsetData));
            return;
        }
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets90Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset90Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset90Percent.Clone(), offsetData));
            return;
        }
        // The last branch needs no return. A name that matches no branch, including the three CRC
        // names, falls through with no change.
        if (featureName == FeatureSet.CodedLightPwm.PwmOffsets100Percent) {
            var offsetData = readData.Copy();
            offsetData.TableName = featureName;
            TempModel.Offset100Percent.Copy(OffsetParameter((ContainerParameter<Offset>) Model.Offset100Percent.Clone(), offsetData));
        }
    }

    private void SetDutyCycles(CodedLightPwmViewModelData viewModel, DataTable itemData) {
        // Rows are applied in table order, so with duplicate levels the last wins. For example,
        // rows (50, 300) then (50, 310) leave DutyCycle50Percent at 310. A ValueType such as 55 or
        // 0 matches no case and is skipped, leaving that row unused.
        foreach (DataRow row in itemData.Rows) {
            // Unboxing to byte needs the cell to hold a byte exactly. DutyCycleData types the
            // column as byte, so saved tables satisfy this.
            var type = (byte) row[FeatureSet.CodedLightPwm.ValueType];
            switch (type) {
            case 10:
                viewModel.DutyCycle10Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 20:
                viewModel.DutyCycle20Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 30:
                viewModel.DutyCycle30Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 40:
                viewModel.DutyCycle40Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 50:
                viewModel.DutyCycle50Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 60:
                viewModel.DutyCycle60Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 70:
                viewModel.DutyCycle70Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 80:
                viewModel.DutyCycle80Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 90:
                viewModel.DutyCycle90Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            case 100:
                viewModel.DutyCycle100Percent.Value = (ushort)row[FeatureSet.CodedLightPwm.DutyValue];
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds an offset container from table rows. The clone is emptied first, so the result
    /// holds exactly one Offset per row in table order. An empty table gives an empty container,
    /// which CreateOffsetBuffer later cannot send. Model itself is never changed, because only the
    /// clone is cleared and filled.
    /// </summary>
    private ContainerParameter<Offset> OffsetParameter(ContainerParameter<Offset> offsetsClone, DataTable itemData) {
        offsetsClone.Parameters.Clear();
        foreach (DataRow row in itemData.Rows) {
            var offset = new Offset();
            // Cells are read by column name, so the column order of the table does not matter. The
            // (short) unboxing needs short cells, which CreateOffsetDataTable's columns provide.
            offset.Zero.Value = (short)row[FeatureSet.CodedLightPwm.ZeroPwmOffest];
            offset.MinusOne.Value = (short)row[FeatureSet.CodedLightPwm.MinusOnePwmOffset];
            offset.MinusH.Value = (short)row[FeatureSet.CodedLightPwm.MinusHalfPwmOffset];
            offset.PlusOne.Value = (short)row[FeatureSet.CodedLightPwm.PlusOnePwmOffset];
            offset.PlusH.Value = (short)row[FeatureSet.CodedLightPwm.PlusHalfPwmOffset];
            offsetsClone.Parameters.Add(offset);
        }
        return offsetsClone;
    }

    /// <summary>
    /// Writes one row per level in ascending order from 10 to 100. The int literals are converted
    /// to the byte column type when each row is added, and SetDutyCycles reads the same ValueType
    /// byte back.
    /// </summary>
    private DataTable DutyCycleData() {
        var returnTable = new DataTable(FeatureSet.CodedLightPwm.PwmDutyCycleValues);

        returnTable.Columns.Add(FeatureSet.CodedLightPwm.ValueType, typeof(byte));
        returnTable.Columns.Add(FeatureSet.CodedLightPwm.DutyValue, typeof(ushort));

        // Rows.Add fills cells by position: ValueType first, then DutyValue, matching the column
        // order above.
        returnTable.Rows.Add(10, Model.DutyCycle10Percent.Value);
        returnTable.Rows.Add(20, Model.DutyCycle20Percent.Value);
        returnTable.Rows.Add(30, Model.DutyCycle30Percent.Value);
        returnTable.Rows.Add(40, Model.DutyCycle40Percent.Value);
        returnTable.Rows.Add(50, Model.DutyCycle50Percent.Value);
        returnTable.Rows.Add(60, Model.DutyCycle60Percent.Value);
        returnTable.Rows.Add(70, Model.DutyCycle70Percent.Value);
        returnTable.Rows.Add(80, Model.DutyCycle80Percent.Value);
        returnTable.Rows.Add(90, Model.DutyCycle90Percent.Value);
        returnTable.Rows.Add(100, Model.DutyCycle100Percent.Value);

        return returnTable;

    }

    private DataTable CreateOffsetDataTable(string tableName, ContainerParameter<Offset> offsets) {
        var returnTable = new DataTable(tableName);
        // The order in which columns are added fixes the positional order of the Rows.Add call
        // below. OffsetParameter reads by name, so only this method depends on the order.
        returnTable.Columns.Add(FeatureSet.CodedLightPwm.MinusOnePwmOffset, typeof(short));
        returnTable.Columns.Add(FeatureSet.CodedLightPwm.MinusHalfPwmOffset, typeof(short));
        returnTable.Columns.Add(FeatureSet.CodedLightPwm.ZeroPwmOffest, typeof(short));
        returnTable.Columns.Add(FeatureSet.CodedLightPwm.PlusHalfPwmOffset, typeof(short));
        returnTable.Columns.Add(FeatureSet.CodedLightPwm.PlusOnePwmOffset, typeof(short));

        // Writes one row per Offset, more than five if the container holds more. An empty
        // container gives a table with columns but no rows.
        foreach (var offset in offsets.Parameters) {
            returnTable.Rows.Add(offset.MinusOne.Value, offset.MinusH.Value, offset.Zero.Value, offset.PlusH.Value, offset.PlusOne.Value);
        }
        return returnTable;
    }

    private List<DimmerState> GetDutyCycleStates() {
        var returnValue = new List<DimmerState>();
        // The same ten levels in the same ascending order as DutyCycleData, each state built with
        // its level number and the model's duty value.
        returnValue.Add(new DimmerState(10) { PwmValue = Model.DutyCycle10Percent.Value });
        returnValue.Add(new DimmerState(20) { PwmValue = Model.DutyCycle20Percent.Value });
        returnValue.Add(new DimmerState(30) { PwmValue = Model.DutyCycle30Percent.Value });
        returnValue.Add(new DimmerState(40) { PwmValue = Model.DutyCycle40Percent.Value });
        returnValue.Add(new DimmerState(50) { PwmValue = Model.DutyCycle50Percent.Value });
        returnValue.Add(new DimmerState(60) { PwmValue = Model.DutyCycle60Percent.Value });
        returnValue.Add(new DimmerState(70) { PwmValue = Model.DutyCycle70Percent.Value });
        returnValue.Add(new DimmerState(80) { PwmValue = Model.DutyCycle80Percent.Value });
        returnValue.Add(new DimmerState(90) { PwmValue = Model.DutyCycle90Percent.Value });
        returnValue.Add(new DimmerState(100) { PwmValue = Model.DutyCycle100Percent.Value });
        return returnValue;
    }

    private List<CodedLightBuffer> GetOffsets10To50() {
        // The list runs 10 to 50 in order, and each buffer is tagged with its own percent.
        return new List<CodedLightBuffer> {
            CreateOffsetBuffer(Model.Offset10Percent, 10),
            CreateOffsetBuffer(Model.Offset20Percent, 20),
            CreateOffsetBuffer(Model.Offset30Percent, 30),
            CreateOffsetBuffer(Model.Offset40Percent, 40),
            CreateOffsetBuffer(Model.Offset50Percent, 50),
        };
    }

    private List<CodedLightBuffer> GetOffsets60To100() {
        // The second half, 60 to 100, built the same way for QueueOffsetWrite.
        return new List<CodedLightBuffer> {
            CreateOffsetBuffer(Model.Offset60Percent, 60),
            CreateOffsetBuffer(Model.Offset70Percent, 70),
            CreateOffsetBuffer(Model.Offset80Percent, 80),
            CreateOffsetBuffer(Model.Offset90Percent, 90),
            CreateOffsetBuffer(Model.Offset100Percent, 100)
        };
    }

    /// <summary>
    /// Reads entries 0 to 4, so the container needs at least five Offsets; with fewer the indexing
    /// fails, and entries past the fifth are not sent. Each block lists MinusOne, MinusH, Zero,
    /// PlusH, PlusOne, the same order as CreateOffsetDataTable's columns.
    /// </summary>
    private CodedLightBuffer CreateOffsetBuffer(ContainerParameter<Offset> offsetParameter, byte percent) {
        var itemData = new CodedLightBuffer(percent);
        itemData.FirstBlock = new[] {offsetParameter.Parameters[0].MinusOne.Value, offsetParameter.Parameters[0].MinusH.Value, offsetParameter.Parameters[0].Zero.Value, offsetParameter.Parameters[0].PlusH.Value, offsetParameter.Parameters[0].PlusOne.Value};
        itemData.SecondBlock = new[] {offsetParameter.Parameters[1].MinusOne.Value, offsetParameter.Parameters[1].MinusH.Value, offsetParameter.Parameters[1].Zero.Value, offsetParameter.Parameters[1].PlusH.Value, offsetParameter.Parameters[1].PlusOne.Value};
        itemData.ThirdBlock = new[] {offsetParameter.Parameters[2].MinusOne.Value, offsetParameter.Parameters[2].MinusH.Value, offsetParameter.Parameters[2].Zero.Value, offsetParameter.Parameters[2].PlusH.Value, offsetParameter.Parameters[2].PlusOne.Value};
        itemData.FourthBlock = new[] {offsetParameter.Parameters[3].MinusOne.Value, offsetParameter.Parameters[3].MinusH.Value, offsetParameter.Parameters[3].Zero.Value, offsetParameter.Parameters[3].PlusH.Value, offsetParameter.Parameters[3].PlusOne.Value};
        itemData.FifthBlock = new[] {offsetParameter.Parameters[4].MinusOne.Value, offsetParameter.Parameters[4].MinusH.Value, offsetParameter.Parameters[4].Zero.Value, offsetParameter.Parameters[4].PlusH.Value, offsetParameter.Parameters[4].PlusOne.Value};
        return itemData;
    }

    /// <summary>
    /// Checks key presence only: row counts, cell types and the CRC names are not examined. All
    /// stops at the first missing key, and an empty ItemData returns false.
    /// </summary>
    private static bool IsDataExistentAndValid(FeatureData data) {
        var requiredItems = new[] {
            FeatureSet.CodedLightPwm.CalibratedLedCurrent,
            FeatureSet.CodedLightPwm.PwmOffsets10Percent,
            FeatureSet.CodedLightPwm.PwmOffsets20Percent,
            FeatureSet.CodedLightPwm.PwmOffsets30Percent,
            FeatureSet.CodedLightPwm.PwmOffsets40Percent,
            FeatureSet.CodedLightPwm.PwmOffsets50Percent,
            FeatureSet.CodedLightPwm.PwmOffsets60Percent,
            FeatureSet.CodedLightPwm.PwmOffsets70Percent,
            FeatureSet.CodedLightPwm.PwmOffsets80Percent,
            FeatureSet.CodedLightPwm.PwmOffsets90Percent,
            FeatureSet.CodedLightPwm.PwmOffsets100Percent,
            FeatureSet.CodedLightPwm.ReferenceVoltage,
            FeatureSet.CodedLightPwm.PwmDutyCycleValues
        };
        return requiredItems.All(data.ItemData.ContainsKey);
    }

}
