// Stand-in for the host SDK's view-model layer (FeatureGenerics.ViewModel): the parameters a
// feature view model is made of, their validation, clipping, copy and compare. The host is not
// part of this project; only the members the plug-in calls are here.
using System;
using System.Collections.Generic;
using System.Linq;
using FeatureGenerics.Model;

namespace FeatureGenerics.ViewModel
{
    public class ParameterChangedEventArgs : EventArgs
    {
        public enum PropertyName
        {
            Value,
            Offset
        }

        public ParameterChangedEventArgs(PropertyName propertyThatChanged)
        {
            PropertyThatChanged = propertyThatChanged;
        }

        public PropertyName PropertyThatChanged { get; }
    }

    public class SerializedFeatureItemData
    {
        public SerializedFeatureItemData(string readableName, string value, string unit, List<SerializedFeatureItemData> itemValues)
        {
            ReadableName = readableName;
            Value = value;
            Unit = unit;
            ItemValues = itemValues ?? new List<SerializedFeatureItemData>();
        }

        public string ReadableName { get; }
        public string Value { get; }
        public string Unit { get; }
        public List<SerializedFeatureItemData> ItemValues { get; }
    }

    public abstract class Parameter
    {
        protected ParameterStatus _status = ParameterStatus.Valid;
        protected string _message = string.Empty;

        protected Parameter(string name, string readableName)
        {
            Name = name;
            ReadableName = readableName;
        }

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        public string Name { get; }
        public string ReadableName { get; }
        public ParameterStatus Status => _status;
        public virtual string StatusMessage => _message;
        public virtual bool IsValid => _status == ParameterStatus.Valid;

        public abstract bool Equals(Parameter other);
        public abstract void Copy(Parameter other);
        public abstract object Clone();
        public abstract void Clip();
        public abstract void Validate();
        public abstract SerializedFeatureItemData Serialize();

        protected void InvokeParameterChanged(ParameterChangedEventArgs.PropertyName propertyThatChanged)
        {
            ParameterChanged?.Invoke(this, new ParameterChangedEventArgs(propertyThatChanged));
        }
    }

    public class Parameter<T> : Parameter where T : struct, IComparable<T>
    {
        private T _value;

        public Parameter(string name, string readableName) : base(name, readableName)
        {
        }

        public T Min { get; set; }
        public T Max { get; set; }

        public T Value
        {
            get { return _value; }
            set
            {
                if (_value.CompareTo(value) == 0)
                    return;
                _value = value;
                InvokeParameterChanged(ParameterChangedEventArgs.PropertyName.Value);
            }
        }

        public override bool Equals(Parameter other)
        {
            return other is Parameter<T> parameter && _value.CompareTo(parameter.Value) == 0;
        }

        public override void Copy(Parameter other)
        {
            Parameter<T> parameter = (Parameter<T>)other;
            Min = parameter.Min;
            Max = parameter.Max;
            Value = parameter.Value;
        }

        public override object Clone()
        {
            Parameter<T> clone = new Parameter<T>(Name, ReadableName);
            clone.Copy(this);
            return clone;
        }

        public override void Clip()
        {
            if (_value.CompareTo(Min) < 0)
                Value = Min;
            else if (_value.CompareTo(Max) > 0)
                Value = Max;
            _status = ParameterStatus.Valid;
            _message = string.Empty;
        }

        public override void Validate()
        {
            bool inRange = _value.CompareTo(Min) >= 0 && _value.CompareTo(Max) <= 0;
            _status = inRange ? ParameterStatus.Valid : ParameterStatus.Invalid;
            _message = inRange ? string.Empty : $"{ReadableName}: {_value} is not within {Min}..{Max}. ";
        }

        public override SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(ReadableName, _value.ToString(), "", null);
        }
    }

    public class ContainerParameter<T> : Parameter where T : Parameter
    {
        public ContainerParameter(string name, string readableName) : base(name, readableName)
        {
        }

        public List<T> Parameters { get; set; } = new List<T>();

        public override string StatusMessage => string.Concat(Parameters.Select(parameter => parameter.StatusMessage));
        public override bool IsValid => Parameters.All(parameter => parameter.IsValid);

        public override bool Equals(Parameter other)
        {
            return other is ContainerParameter<T> container && container.Parameters.Count == Parameters.Count
                && Parameters.Zip(container.Parameters, (mine, theirs) => mine.Equals(theirs)).All(equal => equal);
        }

        public override void Copy(Parameter other)
        {
            Parameters = ((ContainerParameter<T>)other).Parameters.Select(parameter => (T)parameter.Clone()).ToList();
        }

        public override object Clone()
        {
            ContainerParameter<T> clone = new ContainerParameter<T>(Name, ReadableName);
            clone.Copy(this);
            return clone;
        }

        public override void Clip()
        {
            Parameters.ForEach(parameter => parameter.Clip());
        }

        public override void Validate()
        {
            Parameters.ForEach(parameter => parameter.Validate());
        }

        public override SerializedFeatureItemData Serialize()
        {
            return new SerializedFeatureItemData(ReadableName, "", "", Parameters.Select(parameter => parameter.Serialize()).ToList());
        }
    }

    public static class ViewModelUtility
    {
        public static ParameterStatus GetCombinedStatus(List<Parameter> parameters, ref string message)
        {
            message = string.Concat(parameters.Select(parameter => parameter.StatusMessage));
            return parameters.All(parameter => parameter.IsValid) ? ParameterStatus.Valid : ParameterStatus.Invalid;
        }
    }

    public abstract class FeatureViewModel
    {
        protected FeatureViewModel(string featureId, string readableName, int featureVersion, int? featureIdExtension)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
        }

        /// <summary>
        /// Raised on every change of a subscribed parameter and on InvokeViewModelChanged. The
        /// argument tells whether the enabled state changed.
        /// </summary>
        public event EventHandler<bool> ViewModelChanged;

        public string FeatureId { get; }
        public string ReadableName { get; }
        public int FeatureVersion { get; }
        public int? FeatureIdExtension { get; }
        public bool HasEnabled { get; set; }
        public Dictionary<string, Parameter> Parameters { get; protected set; }
        public bool IsValid => Parameters.Values.All(parameter => parameter.IsValid);

        public abstract void InitializeParameterDictionary();
        public abstract object Clone();

        public virtual void Copy(FeatureViewModel model)
        {
            HasEnabled = model.HasEnabled;
            foreach (KeyValuePair<string, Parameter> parameter in Parameters)
                parameter.Value.Copy(model.Parameters[parameter.Key]);
        }

        public virtual bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return EqualsWithParams(other, compareEnable, compareConfiguration);
        }

        public virtual bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            if (compareEnable && HasEnabled != other.HasEnabled)
                return false;
            return !compareConfiguration || Parameters.All(parameter => parameter.Value.Equals(other.Parameters[parameter.Key]));
        }

        public void Validate()
        {
            foreach (Parameter parameter in Parameters.Values)
                parameter.Validate();
        }

        public void SubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values)
                parameter.ParameterChanged += OnParameterChanged;
        }

        public void UnsubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values)
                parameter.ParameterChanged -= OnParameterChanged;
        }

        public void InvokeViewModelChanged(bool enabledChanged)
        {
            ViewModelChanged?.Invoke(this, enabledChanged);
        }

        private void OnParameterChanged(object sender, ParameterChangedEventArgs e)
        {
            InvokeViewModelChanged(false);
        }
    }
}
