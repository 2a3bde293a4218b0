/*
 * Two threads take strict turns through a shared printing routine, guarded only by a turn
 * variable, so each printed sentence finishes before the other thread starts its own. Main starts
 * both threads, waits for a line of input, clears the run flag and joins them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace CriticalSection1 {
	class Program {
		/// <summary>
		/// A value of 1 lets P1 enter and 2 lets P2 enter; each thread hands the turn over only
		/// after crit returns.
		/// </summary>
		private static volatile int whoseTurn = 1;

		public static void crit(int procNo) {
			// Seeding with the thread id gives each thread its own delay sequence.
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

		static void Main(string[] args) {
			bool run = true;
			Thread P1 = new Thread(delegate () {
				Random random = new Random(Thread.CurrentThread.ManagedThreadId);
				while (run) {
					// do local section
					while (whoseTurn == 2) { if (!Volatile.Read(ref run)) return; }

					// do critical section
					crit(1);

					// Strict alternation: P2 cannot re-enter until P1 has had another turn, even
					// though P2 rests up to 1 s and P1 up to 10 s.
					whoseTurn = 2;

					// do local section
					Console.WriteLine("P1 is in local section now");
					Thread.Sleep(random.Next(10000));
				}
			});

			Thread P2 = new Thread(delegate () {
				Random random = new Random(Thread.CurrentThread.ManagedThreadId);
				while (run) {
					// do local section
					while (whoseTurn == 1) { if (!Volatile.Read(ref run)) return; }

					// do critical section
					crit(2);

					whoseTurn = 1;

					// do local section
					Console.WriteLine("P2 is in local section now");
					Thread.Sleep(random.Next(1000));
				}
			});

			P1.Start();
			P2.Start();

			Console.ReadLine();
			// Each thread stops after finishing its current turn and rest, or at once while waiting for its turn.
			run = false;
			P1.Join();
			P2.Join();
		}
	}
}
