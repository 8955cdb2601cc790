// Stand-in for the host SDK's data handlers (FeatureGenerics.DataHandler): the base a feature's
// data handler builds on, joined by the host to a script and to the nodes it reads from and
// writes to. The host is not part of this project; only the members the plug-in calls are here.
using System;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;

namespace FeatureGenerics.DataHandler
{
    public class PrivilegesData
    {
    }

    public interface IFileDataHandler
    {
        FeatureViewModel SetFeatureData(FeatureData data, bool allowLoadingEnabled, bool allowLoadingConfiguration);

        FeatureData GetFeatureData(bool allowSaving);

        bool IsDataValidForSaving();
    }

    public abstract class FeatureDataHandlerBase
    {
        private FeatureScript _script;

        protected FeatureDataHandlerBase(FeatureViewModel viewModel, IFeatures featureSet)
        {
            Model = viewModel;
            TempModel = (FeatureViewModel)viewModel.Clone();
            FeatureId = featureSet.FeatureId;
        }

        /// <summary>
        /// Raised with a message and its technical description.
        /// </summary>
        public event Action<string, string> ErrorMessage;

        public FeatureViewModel Model { get; }

        /// <summary>
        /// Filled by the reads from the driver.
        /// </summary>
        public FeatureViewModel TempModel { get; }

        public string FeatureId { get; }

        public FeatureScript Script
        {
            get { return _script; }
            set
            {
                if (_script != null)
                    _script.DataReceived -= HandleFeatureDataReceived;
                _script = value;
                if (_script != null)
                    _script.DataReceived += HandleFeatureDataReceived;
            }
        }

        public NetworkNode ReadNode { get; set; }
        public NetworkNode WriteNode { get; set; }

        public abstract void ReadConfiguration();
        public abstract void WriteConfiguration();
        public abstract void HandleFeatureDataReceived(string featureName);

        protected void ExecuteReadWriteFunction(Action function, string featureName)
        {
            try
            {
                function();
            }
            catch (Exception exception)
            {
                InvokeErrorMessage($"{FeatureId} {featureName}: {exception.Message}", exception.ToString());
            }
        }

        protected void InvokeErrorMessage(string message, string technicalDescription)
        {
            ErrorMessage?.Invoke(message, technicalDescription);
        }
    }
}
