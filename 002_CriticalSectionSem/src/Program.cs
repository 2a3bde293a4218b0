/*
 * Two threads repeatedly print a sentence word by word with random pauses, taking turns through a
 * semaphore so each sentence appears unbroken. Between turns each prints a local-section line and
 * sleeps; pressing Enter ends both loops and Main waits for them.
 */
using System;
using System.Threading;

namespace CriticalSectionSem
{
    class Program
    {
        private static int whoseTurn = 1;
        /// <summary>
        /// Initial count 1 lets only one thread hold it between Wait and Release.
        /// </summary>
        private static SemaphoreSlim s = new SemaphoreSlim(1);

        public static void crit(int procNo)
        {
            // Seeded by the thread id, so every call from the same thread replays the same delays,
            // each below 200 ms.
            Random random = new Random(Thread.CurrentThread.ManagedThreadId);
            Console.Write("I ");
            Thread.Sleep(random.Next(200));
            Console.Write("am ");
            Thread.Sleep(random.Next(200));
            Console.Write("P");
            Thread.Sleep(random.Next(200));
            Console.Write(procNo);
            Thread.Sleep(random.Next(200));
            Console.Write(" and");
            Thread.Sleep(random.Next(200));
            Console.Write(" this");
            Thread.Sleep(random.Next(200));
            Console.Write(" is");
            Thread.Sleep(random.Next(200));
            Console.Write(" my");
            Thread.Sleep(random.Next(200));
            Console.Write(" critical");
            Thread.Sleep(random.Next(200));
            Console.WriteLine(" section");
            Thread.Sleep(random.Next(200));
        }

        static void Main(string[] args)
        {
            bool run = true;
            Thread p1 = new Thread(() =>
            {
                Random random = new Random(Thread.CurrentThread.ManagedThreadId);

                while (run)
                {
                    // Blocks while the other thread is inside crit; without it the two sentences
                    // would interleave.
                    s.Wait();
                    crit(1);
                    s.Release();
                    Console.WriteLine("P1 is in local section now");
                    // P1 rests up to 9999 ms against P2's 999 ms, so P2 enters more often.
                    Thread.Sleep(random.Next(10000));
                }
            });

            Thread p2 = new Thread(() =>
            {
                Random random = new Random(Thread.CurrentThread.ManagedThreadId);

                while (run)
                {
                    s.Wait();
                    crit(2);
                    s.Release();
                    Console.WriteLine("P2 is in local section now");
                    Thread.Sleep(random.Next(1000));
                }
            });

            p1.Start();
            p2.Start();
            Console.ReadLine();
            // Each loop sees this only at its next check, so Join may wait out a whole local
            // sleep.
            run = false;
            p1.Join();
            p2.Join();
        }
    }
}
