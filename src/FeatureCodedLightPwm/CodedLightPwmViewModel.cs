/*
 * Sets up a sealed coded-light PWM view model by passing its identifiers to the base class and
 * subscribing events once constructed.
 */
using CommLayerInterface;
using DeviceLayerInterface;
using FeatureGenerics.Model;
using FeatureGenerics.ViewModel;
using Utility;

namespace FeatureCodedLightPwm
{
    public sealed class CodedLightPwmViewModel : CodedLightPwmViewModelData
    {
        public CodedLightPwmViewModel(string featureId, string readableName, int featureVersion = 1, int? featureIdExtension = null)
            : base(featureId, readableName, featureVersion, featureIdExtension)
        {
            SubscribeEvents();
        }

        public override void Copy(FeatureViewModel model)
        {
            // Handlers are detached while base.Copy overwrites state and reattached afterwards, so
            // the copy runs without them; one change notification follows.
            UnsubscribeEvents();
            base.Copy(model);
            SubscribeEvents();

            InvokeViewModelChanged(false);
        }
    }
}
