//Updater for Auto Update executable file

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UpdateExe
{
    class Program
    {
        /// <summary>
        /// Expects args[0] as the new file, args[1] as the file to replace and then launch, and
        /// args[2] as the id of the process to wait for.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("starting ...............");

            Process process;
            bool val = true;

            do
            {
                try
                {
                    Console.WriteLine("Updating .............");
                    Thread.Sleep(50);
                    // Throws ArgumentException once no process has that id, which ends the polling
                    // loop.
                    using (process = Process.GetProcessById(int.Parse(args[2])))
                        Console.WriteLine(process.ProcessName);
                }
                catch (ArgumentException)
                {
                    val = false;
                }

            } while (val);

            //try updating
            try
            {
                // Moves args[0] over args[1], keeping the old args[1] as a backup suffixed with
                // the current tick count.
                File.Replace(args[0], args[1], args[1] + DateTime.Now.Ticks, true);
                // val is false after the loop, so it is true here only when the replace succeeded.
                val = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Thread.Sleep(10000); //weit til exe er ferdig oppdatert
            }
            finally
            {
                //run updated file
                Process.Start(args[1], val ? "updated" : "");
            }
        }
    }
}
