using System;
using System.Threading;

namespace Dekker
{
    class Program
    {
        /// <summary>
        /// C1 and C2 are 0 while their thread wants or holds the critical section and 1 otherwise.
        /// WhoseTurn (1 or 2) decides who yields when both are 0.
        /// </summary>
        private static volatile int C1 = 1;
        private static volatile int C2 = 1;
        private static volatile int WhoseTurn = 1; // 1 == ty, 2 == mig (den der har adgang til kritisk sektion næste gang)

        public static void crit(int procNo) // Virker bare pænere at kunne gøre det med en metode 
        {                                           
            Random rand = new Random(Thread.CurrentThread.ManagedThreadId);
            Console.Write("I ");
            // Random pauses of up to 199 ms between words mean that without the exclusion the two
            // sentences would visibly interleave.
            Thread.Sleep(rand.Next(200));
            Console.Write("am ");
            Thread.Sleep(rand.Next(200));
            Console.Write("P");
            Thread.Sleep(rand.Next(200));
            Console.Write(procNo);
            Thread.Sleep(rand.Next(200));
            Console.Write(" and");
            Thread.Sleep(rand.Next(200));
            Console.Write(" this");
            Thread.Sleep(rand.Next(200));
            Console.Write(" is");
            Thread.Sleep(rand.Next(200));
            Console.Write(" my");
            Thread.Sleep(rand.Next(200));
            Console.Write(" critical");
            Thread.Sleep(rand.Next(200));
            Console.WriteLine(" section");
            Thread.Sleep(rand.Next(200));
        }

        static void Main(string[] args)
        {
            bool run = true; // køre mens alt kører

            Thread thread1 = new Thread(delegate ()
            {
                Random rand = new Random(Thread.CurrentThread.ManagedThreadId);
                while (run)
                {
                    Interlocked.Exchange(ref C1, 0); // Opsæt 1 er i loop meddelsele, (occupy local)
                    // rand.Next(1) always returns 0, so this is Sleep(0), which only gives up the
                    // time slice.
                    Thread.Sleep(rand.Next(1));
                    while (C2 == 0) // Mens P2 er i loop
                    {
                        if (WhoseTurn == 2)
                        {
                            // Withdrawing the claim lets P2 leave its own C1 == 0 wait, so the two
                            // threads do not both spin forever.
                            C1 = 1; // Stop mine loop meddelsele
                            while (WhoseTurn == 2) // Mens det er p2's tur, kør evig

                            { }
                            Interlocked.Exchange(ref C1, 0); // Når det igen er min tur, opsæt loop meddelsele igen
                        }
                    }
                    crit(1); //Kritisk sektion
                    C1 = 1; // Stop den i loop meddelsele
                    // The turn is handed over only after leaving, so P2 wins the next simultaneous
                    // claim.
                    WhoseTurn = 2; // Giv P2 tur
                    Console.WriteLine("P1 is in local section now");
                    Thread.Sleep(rand.Next(5000));
                }
            });
            Thread thread2 = new Thread(delegate ()
            {
                Random rand = new Random(Thread.CurrentThread.ManagedThreadId);
                while (run)
                {
                    Interlocked.Exchange(ref C2, 0);
                    Thread.Sleep(rand.Next(1));
                    while (C1 == 0)
                    {
                        if (WhoseTurn == 1)
                        {
                            C2 = 1;
                            while (WhoseTurn == 1) { }
                            Interlocked.Exchange(ref C2, 0);
                        }
                    }
                    crit(2);
                    C2 = 1;
                    WhoseTurn = 1;
                    Console.WriteLine("P2 is in local section now");
                    Thread.Sleep(rand.Next(1000));
                }
            });
            thread1.Start();
            thread2.Start();
            Console.ReadLine();
            // run is checked only at the top of each loop, so each thread first finishes its
            // current pass, including its rest, before Join returns.
            run = false; // Stop begge loop ved at trykke enter
            thread1.Join();
            thread2.Join();
        }
    }
}
