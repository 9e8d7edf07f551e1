/*
 * Collects one complete image of the device RAM. StartProc clears the collector and asks
 * ReadRamDelegate for the whole range from address 0. ProcessCommandProc then copies each incoming
 * Ram packet into the collector at the packet's own address. Packets are ignored until one for
 * address 0 arrives, so a cycle starts at the beginning of memory. When a packet reaches the end
 * of the range, the collector is copied into RamVector and RamReceived is raised; this class
 * issues no further read request.
 */
using ComPortConnectionGenerics;
using VelviBex.Utils;
using log4net;
using System;
using VelviBex.Utils.ConnectionHelpers;

namespace VelviBex.Model.RamQuery
{
    /// <summary>
    /// Запрос всей оперативной памяти
    /// </summary>
    internal class FullRamQuery : RamQueryBase
    {
        private const int StartRamAddress = 0;
        private const int StartOfRamData = 3;

        private bool iRunning;
        private bool iWaitingForFirstPack;
        private bool iReceiving;

        public FullRamQuery(Action<int, int, bool> readRamDelegate, int ramVectorRealSize)
            : base(readRamDelegate, ramVectorRealSize)
        {
            RamPacksCollector = new byte[ramVectorRealSize];
        }

        protected override void StartProc()
        {
            Array.Clear(RamPacksCollector, 0, RamPacksCollector.Length);

            iRunning = true;
            fIsSuspended = false;
            iWaitingForFirstPack = true;
            iReceiving = false;

            ReadRamDelegate(StartRamAddress, RamVectorRealSize, false);
        }

        protected override void StopProc()
        {
            iRunning = false;
            iReceiving = false;
            fIsSuspended = false;
            Array.Clear(RamPacksCollector, 0, RamPacksCollector.Length);
        }

        protected override void ProcessCommandProc(int command, byte[] data, int count)
        {
            if (!iRunning)
                return;

            switch ((Commands)command)
            {
                case Commands.Ram:
                {
                    // The address is little-endian. For example, data[0]=0x10 and data[1]=0x02
                    // give 0x0210 = 528.
                    var address = data[0] | data[1] << 8;

                    // запоминаем первый пакет, который пришел после старта.
                    if (iWaitingForFirstPack && address == StartRamAddress)
                    {
                        iWaitingForFirstPack = false; // больше сюда не входим.
                        iReceiving = true; // включаем прием.
                    }

                    if (!iReceiving)
                        break;

                    // The payload starts at offset 3, so a packet of count bytes carries count - 3
                    // RAM bytes.
                    Array.Copy(data, StartOfRamData, RamPacksCollector, address, count - StartOfRamData);

                    // Example: with RamVectorRealSize 256, a packet at address 240 with count 19
                    // carries 16 bytes, and 240 + 16 = 256 ends the cycle. Clearing iReceiving
                    // drops any later packets until StartProc runs again.
                    if ((address + (count - StartOfRamData)) >= RamVectorRealSize)
                    {
                        iReceiving = false;
                        Array.Copy(RamPacksCollector, RamVector, RamPacksCollector.Length);
                        OnRamReceived(RamVector);
                    }
                }
                break;
            }
        }

        protected override void SuspendProc()
        {
            fIsSuspended = true;
        }

        protected override void ContinueProc()
        {
            fIsSuspended = false;
        }

        private byte[] RamPacksCollector { get; set; }
    }
}
