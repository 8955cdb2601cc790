// Stand-in for the LED driver on the bus: a device of 256-byte memory banks, zero at the start,
// answering the memory-bank calls of the communication manager. A write needs its bank unlocked;
// an access past the end of a bank fails. The real driver is not part of this project.
using System;
using System.Collections.Generic;
using CommLayer;
using NetworkLayout;

namespace Driver
{
    public class MemoryBankDriver : ICommunicationManager
    {
        private const int BankSize = 256;

        private readonly Dictionary<ushort, byte[]> _banks = new Dictionary<ushort, byte[]>();
        private readonly HashSet<ushort> _unlocked = new HashSet<ushort>();

        public void UnlockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            _unlocked.Add(memoryBank);
        }

        public void LockMemoryBank(ushort memoryBank, NetworkNode node)
        {
            _unlocked.Remove(memoryBank);
        }

        public void WriteMemoryBank(ushort memoryBank, byte address, byte[] data, NetworkNode node)
        {
            if (!_unlocked.Contains(memoryBank))
                throw new InvalidOperationException($"Memory bank {memoryBank} is locked.");
            CheckRange(memoryBank, address, data.Length);
            Array.Copy(data, 0, Bank(memoryBank), address, data.Length);
        }

        public byte[] ReadMemoryBank(ushort memoryBank, byte address, byte length, NetworkNode node)
        {
            CheckRange(memoryBank, address, length);
            byte[] data = new byte[length];
            Array.Copy(Bank(memoryBank), address, data, 0, length);
            return data;
        }

        private static void CheckRange(ushort memoryBank, byte address, int length)
        {
            if (address + length > BankSize)
                throw new ArgumentOutOfRangeException(nameof(address), $"{length} bytes at {address} lie past the end of memory bank {memoryBank}.");
        }

        private byte[] Bank(ushort memoryBank)
        {
            if (!_banks.TryGetValue(memoryBank, out byte[] bank))
                _banks[memoryBank] = bank = new byte[BankSize];
            return bank;
        }
    }
}
