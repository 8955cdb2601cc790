// Stand-in for the host's communication and device layers (CommLayer, CommLayerInterface,
// DeviceLayerInterface, NetworkLayout): the memory-bank calls a feature script makes on a driver
// on the bus. The host is not part of this project; MemoryBankDriver stands in for the driver.

namespace NetworkLayout
{
    /// <summary>
    /// A driver on the bus.
    /// </summary>
    public class NetworkNode
    {
    }
}

namespace DeviceLayerInterface
{
    public interface IDeviceProperties
    {
    }
}

namespace CommLayerInterface
{
    public enum ReadWriteStatus
    {
        Read,
        Write
    }

    public class CommunicationMessage
    {
        public byte[] Data { get; set; }
    }
}

namespace CommLayer
{
    using NetworkLayout;

    public interface ICommunicationManager
    {
        void UnlockMemoryBank(ushort memoryBank, NetworkNode node);

        void LockMemoryBank(ushort memoryBank, NetworkNode node);

        void WriteMemoryBank(ushort memoryBank, byte address, byte[] data, NetworkNode node);

        byte[] ReadMemoryBank(ushort memoryBank, byte address, byte length, NetworkNode node);
    }
}
