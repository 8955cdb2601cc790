// Stand-in for the host SDK's feature scripts (FeatureGenerics.Scripts): a script keeps one table
// a feature item, runs its reads and writes through the communication manager, and tells the
// joined data handler of each completed read. The host's queue is not rebuilt: actions run at once.
using System;
using System.Collections.Generic;
using System.Data;
using CommLayer;
using CommLayerInterface;
using NetworkLayout;

namespace FeatureGenerics.Scripts
{
    public static class ScriptNames
    {
        public const string Read = "Read";
    }

    public abstract class FeatureScript
    {
        private readonly ICommunicationManager _commManager;

        protected FeatureScript(ICommunicationManager commManager, object specialParameters)
        {
            _commManager = commManager;
        }

        internal event Action<string> DataReceived;

        public Dictionary<string, DataTable> FeatureData { get; } = new Dictionary<string, DataTable>();

        public DataTable GetData(string featureName)
        {
            return FeatureData[featureName];
        }

        public virtual List<ushort> UsedMemoryBanks()
        {
            return new List<ushort>();
        }

        protected void QueueAction(Action action, string featureName, ReadWriteStatus status, NetworkNode node)
        {
            action();
            if (status == ReadWriteStatus.Read)
                DataReceived?.Invoke(featureName);
        }

        protected void UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            _commManager.UnlockMemoryBank(memoryBank, node);
        }

        protected void LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            _commManager.LockMemoryBank(memoryBank, node);
        }

        protected void WriteMemoryBank(ushort memoryBank, byte address, byte[] data, NetworkNode node)
        {
            _commManager.WriteMemoryBank(memoryBank, address, data, node);
        }

        protected void ReadMemoryBank(ushort memoryBank, byte address, byte length, Action<CommunicationMessage> callback, NetworkNode node)
        {
            callback(new CommunicationMessage { Data = _commManager.ReadMemoryBank(memoryBank, address, length, node) });
        }
    }
}
