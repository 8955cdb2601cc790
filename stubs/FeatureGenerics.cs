// Stand-in for the host SDK's feature data types (FeatureGenerics, FeatureGenerics.Model): the
// tables a feature is saved to and loaded from, the parameter status, and the host's own
// messages. The host is not part of this project; only the members the plug-in calls are here.
using System.Collections.Generic;
using System.Data;

namespace FeatureGenerics.Model
{
    public enum ParameterStatus
    {
        Valid,
        Invalid
    }
}

namespace FeatureGenerics
{
    public class FeatureData
    {
        public FeatureData(string featureId, int? featureIdExtension, int featureVersion)
        {
            FeatureId = featureId;
        }

        public string FeatureId { get; }
        public Dictionary<string, FeatureItemData> ItemData { get; } = new Dictionary<string, FeatureItemData>();
    }

    public class FeatureItemData
    {
        public string ItemName { get; set; }
        public DataTable FeatureData { get; set; }
    }

    public static class FeatureGenericStrings
    {
        public const string DataHandler_Error_WhileLoadingFeatureValues = "Feature {0}: the feature values could not be loaded.";
        public const string DataHandler_Error_FeatureDataIsInvalid = "Feature {0}: the feature data is invalid and is not saved.";
        public const string Script_FeatureValueNotWithinRange = "The value {0} is not within the range {1}.";
    }
}
