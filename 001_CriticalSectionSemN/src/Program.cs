/*
 * Five threads take turns printing a multi-word sentence inside a semaphore with one slot, so each
 * sentence comes out whole, then print a local-section line and sleep. Main starts the threads,
 * waits for Enter, clears the shared run flag and joins them.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CriticalSectionSemN
{
    class Program
    {
        private static bool run = true; 
        private static int threadCount = 5; //Liczba procesow
        private static SemaphoreSlim s = new SemaphoreSlim(1); //Semafor zliczajacy - maksymalnie jeden wątku w tym samym czasie
        private static List<Thread> threads = new List<Thread>(); //Lista watkow

        public static void crit(int procNo)
        {
            // Seeding with the thread id gives each thread its own delay sequence.
            Random rnd = new Random(Thread.CurrentThread.ManagedThreadId);
            Console.Write("I ");
            // Pauses of 0 to 199 ms between words would let other threads' words interleave if the
            // semaphore were not held.
            Thread.Sleep(rnd.Next(200));
            Console.Write("am ");
            Thread.Sleep(rnd.Next(200));
            Console.Write("P");
            Thread.Sleep(rnd.Next(200));
            Console.Write(procNo);
            Thread.Sleep(rnd.Next(200));
            Console.Write(" and");
            Thread.Sleep(rnd.Next(200));
            Console.Write(" this");
            Thread.Sleep(rnd.Next(200));
            Console.Write(" is");
            Thread.Sleep(rnd.Next(200));
            Console.Write(" my");
            Thread.Sleep(rnd.Next(200));
            Console.Write(" critical");
            Thread.Sleep(rnd.Next(200));
            Console.WriteLine(" section");
            Thread.Sleep(rnd.Next(200));
        }

        private static void P(Object no)
        {
            int procNo = (int)no;
            Random rnd = new Random(Thread.CurrentThread.ManagedThreadId);
            while (run)
            {
                s.Wait(); //Czekaj na semafor
                crit(procNo); //Wykonaj procedure krytyczna
                s.Release(); //Zwolnij semafor
                // This is printed after Release, so it can land in the middle of another thread's
                // sentence.
                Console.WriteLine($"P{procNo} is in local section now"); //Odpowiadaj, poza sekcja krytyczna
                Thread.Sleep(rnd.Next(1000));
            }
        }

        static void Main(string[] args)
        {
            //Tworz watki
            for (int i = 0; i < threadCount; i++)
            {
                Thread t = new Thread(new ParameterizedThreadStart(P));
                // The index is boxed and cast back to int in P.
                t.Start(i);
                threads.Add(t);
            }

            Console.ReadLine(); //Oczekuj zakonczenia
            // Threads check the flag only at the top of the loop, so Join waits for each thread's
            // current pass to finish.
            run = false;
            threads.ForEach((t) => t.Join()); //Dolacz sie do programu
        }
    }
}
