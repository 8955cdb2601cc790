// Does the host's part: creates the plug-in's parts, joins them on the driver stand-in, loads the
// settings, writes them to the driver, reads them back, and saves them.
// Usage: dotnet run --project example -- [settings.xml] [saved.xml]; an empty settings.xml ("")
// keeps the factory defaults.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Driver;
using FeatureGenerics;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

internal static class Program
{
    private static int Main(string[] args)
    {
        var plugin = new FeatureCodedLightPwm.FeatureCodedLightPwm();
        FeatureViewModel viewModel = plugin.GetViewModel(1);
        FeatureDataHandlerBase handler = plugin.GetDataHandler(viewModel);
        FeatureScript script = plugin.GetScript(ScriptNames.Read, new MemoryBankDriver());
        var node = new NetworkNode();
        handler.Script = script;
        handler.ReadNode = node;
        handler.WriteNode = node;
        handler.ErrorMessage += (message, technicalDescription) => Console.WriteLine("Error: " + message);
        // The cast throws InvalidCastException if the plug-in's handler does not implement
        // IFileDataHandler.
        var fileHandler = (IFileDataHandler)handler;

        if (args.Length > 0 && args[0].Length > 0)
        {
            var dataSet = new DataSet();
            // ReadSchema takes the schema stored in the file, so columns keep their types. Each
            // table then becomes one item, keyed by its table name.
            dataSet.ReadXml(args[0], XmlReadMode.ReadSchema);
            var data = new FeatureData(plugin.FeatureId, null, viewModel.FeatureVersion);
            foreach (DataTable table in dataSet.Tables)
                data.ItemData.Add(table.TableName, new FeatureItemData { ItemName = table.TableName, FeatureData = table });
            // A refused load returns null. Its message has already been printed by the
            // ErrorMessage handler, and the program exits with 1.
            FeatureViewModel loaded = fileHandler.SetFeatureData(data, true, true);
            if (loaded == null)
                return 1;
            // The loaded values are copied into the model the handler already holds, so the later
            // write uses them.
            viewModel.Copy(loaded);
        }

        viewModel.Validate();
        string message = null;
        // Validate must run first, because the combined message is built from each parameter's
        // current status. Only the message is used; the returned status is ignored.
        ViewModelUtility.GetCombinedStatus(viewModel.Parameters.Values.ToList(), ref message);
        Console.WriteLine(viewModel.IsValid ? "Settings valid." : "Settings invalid: " + message);
        Print("Written", viewModel);
        handler.WriteConfiguration();
        Console.WriteLine("Memory banks used: " + string.Join(", ", script.UsedMemoryBanks()));

        handler.ReadConfiguration();
        Print("Read back", handler.TempModel);
        foreach (string crc in new[] { FeatureSet.CodedLightPwm.ConfigurationCrc, FeatureSet.CodedLightPwm.Offset10To50Crc, FeatureSet.CodedLightPwm.Offset60To100Crc })
            Console.WriteLine($"  {crc,-21} 0x{script.GetData(crc).Rows[0][0]:X2}");
        Console.WriteLine("Driver matches the settings: " + viewModel.EqualsViewModelFromDevice(handler.TempModel, false, true));

        if (args.Length > 1)
        {
            FeatureData saved = fileHandler.GetFeatureData(true);
            var dataSet = new DataSet(saved.FeatureId);
            foreach (FeatureItemData item in saved.ItemData.Values)
                dataSet.Tables.Add(item.FeatureData);
            // WriteSchema stores the schema with the data, so the file can be loaded again as a
            // settings file.
            dataSet.WriteXml(args[1], XmlWriteMode.WriteSchema);
            Console.WriteLine("Saved to " + args[1]);
        }
        return 0;
    }

    private static void Print(string title, FeatureViewModel model)
    {
        Console.WriteLine(title + ":");
        foreach (KeyValuePair<string, Parameter> parameter in model.Parameters)
            Console.WriteLine($"  {parameter.Key,-21} {Format(parameter.Value.Serialize())}");
    }

    private static string Format(SerializedFeatureItemData item)
    {
        // Recursive: a leaf gives its value followed by its unit, and a container gives its
        // children in brackets, separated by spaces. For example, a container of leaves "5" and
        // "7" with empty units prints "[5 7]", and nested containers nest their brackets.
        return item.ItemValues.Count == 0 ? item.Value + item.Unit : "[" + string.Join(" ", item.ItemValues.Select(Format)) + "]";
    }
}
