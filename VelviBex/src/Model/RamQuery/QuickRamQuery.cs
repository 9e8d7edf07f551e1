/*
 * Repeatedly refreshes only the RAM cells whose quick-mask entry is nonzero, while all other cells
 * keep the values given to the constructor. StartProc clears the collector and requests the range
 * with the third argument true. ProcessCommandProc spreads each packet's payload over successive
 * masked cells, starting at the packet address. When no masked cell remains past the last one
 * filled, the masked cells are copied into RamVector and RamReceived is raised. StarterCallback is
 * then queued to restart the cycle.
 */
using ComPortConnectionGenerics;
using VelviBex.Utils;
using log4net;
using System;
using System.Threading;
using VelviBex.Utils.ConnectionHelpers;

namespace VelviBex.Model.RamQuery
{
    /// <summary>
    /// Побыстрый запрос оперативной памяти, который состоит из запроса только изменяющихся ячеек
    /// </summary>
    internal class QuickRamQuery : RamQueryBase
    {
        private const int StartRamAddress = 0;
        private const int StartOfRamData = 3;
        /// <summary>
        /// The minimum spacing, in milliseconds, between cycle restarts. It is measured against
        /// iTicks using Environment.TickCount.
        /// </summary>
        private const int OneSecond = 1000;
        
        private volatile bool iRunning;
        private bool iWaitingForFirstPack;
        private bool iReceiving;
        /// <summary>
        /// Holds one entry per RAM address. A cell takes part in the quick cycle when
        /// RamOperationsHelper.QuickMaskValue of its entry is nonzero.
        /// </summary>
        private readonly byte[] iRamQuickMask;
        private int iTicks;
        
        public QuickRamQuery(Action<int, int, bool> readRamDelegate, byte[] actualRamVector, int ramVectorRealSize, byte[] ramVectorQuickMask)
            : base(readRamDelegate, ramVectorRealSize)
        {
            RamPacksCollector = new byte[ramVectorRealSize];
            // Seeds RamVector with the full image so that unmasked cells keep their values.
            // actualRamVector must hold at least RamVectorRealSize bytes.
            Array.Copy(actualRamVector, RamVector, RamVector.Length);
            iRamQuickMask = ramVectorQuickMask;
        }

        protected override void StartProc()
        {
            Array.Clear(RamPacksCollector, 0, RamPacksCollector.Length);
            
            iRunning = true;
            iWaitingForFirstPack = true;
            iReceiving = false;
            fIsSuspended = false;

            ReadRamDelegate(StartRamAddress, RamVectorRealSize, true);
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
                    var address = data[0] | data[1] << 8;

                    // запоминаем первый пакет, который пришел после старта.
                    if (iWaitingForFirstPack && address == StartRamAddress)
                    {
                        iWaitingForFirstPack = false; // больше сюда не входим.
                        iReceiving = true; // включаем прием.
                    }

                    if (!iReceiving)
                        break;

                    // Payload bytes are not contiguous in RAM; each one goes to the next masked
                    // cell at or after startAddress. Example: with masked cells 2, 5 and 9, a
                    // packet at address 0 with count 5 puts its two payload bytes into cells 2 and
                    // 5, and startAddress becomes 6. A payload byte with no masked cell left is
                    // dropped.
                    var startAddress = address;
                    for (int i = StartOfRamData; i < count; i++)
                    {
                        for (int j = startAddress; j < iRamQuickMask.Length; j++)
                        {
                            if (RamOperationsHelper.QuickMaskValue(iRamQuickMask[j]) != 0)
                            {
                                RamPacksCollector[j] = data[i];
                                startAddress = j + 1;
                                break;
                            }
                        }
                    }

                    // The cycle is done when no masked cell lies at or past startAddress. In the
                    // example above, cell 9 is still pending, so the event waits for a later
                    // packet.
                    var quickRequestDone = true;
                    for (int i = startAddress; i < iRamQuickMask.Length; i++)
                    {
                        if (RamOperationsHelper.QuickMaskValue(iRamQuickMask[i]) != 0)
                        {
                            quickRequestDone = false;
                            break;
                        }
                    }

                    if (quickRequestDone)
                    {
                        // Only masked cells are copied, so unmasked cells, including values
                        // written through UpdateCurrentRamVector, survive the cycle.
                        for (int i = 0; i < iRamQuickMask.Length; i++)
                        {
                            if (RamOperationsHelper.QuickMaskValue(iRamQuickMask[i]) == 0)
                                continue;
                            RamVector[i] = RamPacksCollector[i];
                        }
                        
                        OnRamReceived(RamVector);

                        // The restart runs on a pool thread, so the one-second wait and the
                        // suspension loop do not hold up the thread that delivered this packet.
                        ThreadPool.QueueUserWorkItem(StarterCallback);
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
            if (!fIsSuspended)
                return;

            fIsSuspended = false;
        }

        private byte[] RamPacksCollector { get; set; }
        
        private void StarterCallback(object state)
        {
            var delta = Environment.TickCount - iTicks;
            if (delta < OneSecond)
            {
                Thread.Sleep(OneSecond - delta);
            }

            // Polls every 100 ms. Continue clears fIsSuspended and lets the restart proceed.
            while(fIsSuspended)
            {
                Thread.Sleep(100);
            }
            
            // in case of serial port has lost
            if (!iRunning || !ConToPcb.Singleton.IsOpened)
                return;
            iTicks = Environment.TickCount;
            StartProc();
        }
    }
}
