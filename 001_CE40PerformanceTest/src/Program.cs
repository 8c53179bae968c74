/*
 * Runs a console menu that times Entity Framework operations against SQL Server Compact 4.0. One
 * ModelContext serves the whole session. W builds 1000 items, adds them to the context and saves
 * them, timing each of the three steps separately. R times a query for items whose Number is below
 * 50.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace CE40PerformanceTest
{
    class Program
    {
        static void Main(string[] args)
        {
            // This is set before the context is constructed, so ModelContext gets its connection
            // from SQL Server Compact 4.0.
            Database.DefaultConnectionFactory = new SqlCeConnectionFactory("System.Data.SqlServerCe.4.0");
            using (var db = new ModelContext())
            {
                var stop = false;

                Console.WriteLine("---------------------------------------------------------");
                Console.WriteLine("- CE40PerformanceTest");
                Console.WriteLine("---------------------------------------------------------");
                Console.WriteLine("- R: Read test");
                Console.WriteLine("- W: Write test");
                Console.WriteLine("- X: Exit");
                Console.WriteLine();

                while (!stop)
                {
                    // Passing true stops the key from being echoed; any key other than W, R or X
                    // only prints a blank line.
                    var key = Console.ReadKey(true);
                    switch (key.Key)
                    {
                        case ConsoleKey.W:
                            WriteTest(db);
                            break;
                        case ConsoleKey.R:
                            ReadTest(db);
                            break;
                        case ConsoleKey.X:
                            stop = true;
                            break;
                    }
                    Console.WriteLine();
                }
            }
        }

        static void ReadTest(ModelContext db)
        {
            Console.WriteLine("READ TEST: Get items where Number < {0}", 50);

            var clock = Stopwatch.StartNew();
            // ToList runs the query. Each write test stores Numbers 0 to 999, so every completed
            // write adds 50 rows to this result.
            var items = db.Items.Where(x => x.Number < 50).ToList();
            clock.Stop();

            Console.WriteLine("{0} items read  |  {1} ms", items.Count, clock.ElapsedMilliseconds);
        }

        static void WriteTest(ModelContext db)
        {
            Console.WriteLine("WRITE TEST: Write {0} items", 1000);

            var clock = Stopwatch.StartNew();

            var items = new List<ModelItem>(1000);
            for (var i = 0; i < 1000; i++)
            {
                var item = new ModelItem();
                // Consecutive items can get identical Names when the clock does not advance
                // between iterations.
                item.Name = DateTime.Now.Ticks.ToString();
                item.Number = i;
                items.Add(item);
            }

            clock.Stop();
            WriteWriteTestLine("Create objects", 1000, clock.ElapsedMilliseconds);

            clock.Restart();

            items.ForEach(x =>
            {
                db.Items.Add(x);
            });

            clock.Stop();
            WriteWriteTestLine("Add to DbSet", 1000, clock.ElapsedMilliseconds);

            clock.Restart();
            // Sends all pending inserts in one call, so the time covers the database round trip.
            db.SaveChanges();
            clock.Stop();
            WriteWriteTestLine("Save changes", 1000, clock.ElapsedMilliseconds);
        }

        static void WriteWriteTestLine(string step, int items, long milliseconds)
        {
            // A 0 ms step counts as 1 ms to avoid dividing by zero; 1000 items in 250 ms gives
            // 4000 items/s.
            Console.WriteLine("{0}: {1} ms  |  {2} items/s", step, milliseconds, (1000 * items / Math.Max(1L, milliseconds)));
        }
    }
}
