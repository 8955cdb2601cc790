/*
 * Plugs the coded light PWM feature into the generic feature framework by handing out its read
 * script, view model and data handler, each built from the FeatureSet.CodedLightPwm entry.
 */
using CommLayer;
using DeviceLayerInterface;
using FeatureGenerics.DataHandler;
using FeatureGenerics.Interfaces;
using FeatureGenerics.Scripts;
using FeatureGenerics.ViewModel;
using NetworkLayout;
using Utility;

namespace FeatureCodedLightPwm
{
    public class FeatureCodedLightPwm : IFeaturePlugin
    {
        public string FeatureId => FeatureSet.CodedLightPwm.FeatureId;

        public FeatureScript GetScript(string scriptId, ICommunicationManager commManager, object specialParametersObject = null)
        {
            switch (scriptId)
            {
                case ScriptNames.Read:      //  Currently supported script by CodedLightPwm feature
                    return new CodedLightPwmFeature(commManager);
                default:
                    // Any script id other than Read yields null, so callers must check the result
                    // before running it.
                    return null;
            }
        }

        public FeatureViewModel GetViewModel(int featureVersion, string featureId = null, string readableName = null, object specialParametersObject = null)
        {
            // The featureId and readableName arguments are ignored; id and short name always come
            // from FeatureSet and only the version is passed through.
            return new CodedLightPwmViewModel(FeatureSet.CodedLightPwm.FeatureId, FeatureSet.CodedLightPwm.ShortName, featureVersion);
        }

        public void InitializeViewModel(IDeviceProperties properties, FeatureViewModel viewModel, NetworkNode readNode = null)
        {

        }

        public FeatureDataHandlerBase GetDataHandler(FeatureViewModel viewModel, IFeatures featureSet = null, PrivilegesData privilegesData = null)
        {
            return new CodedLightPwmDataHandler(viewModel);
        }
    }
}
