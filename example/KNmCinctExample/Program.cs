/*
 * Connects to the application server at HOST and PORT through KNmCinct, logs in as USER, and
 * prints the status, output and error that come back. Only on status 0 does it go on to print the
 * server date and the result of Generic. A COMException from any of these calls prints its
 * message, and the finally block disposes the bridge either way.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using KNmCinctBD;

namespace KNmCinctExample
{
    // Does the COM client's part: KNmCinctExample HOST PORT USER [ITEM...]
    class Program
    {
        static void Main(string[] args)
        {
            var bridge = new KNmCinct();
            try
            {
                bridge.Set_Appserver(args[0], args[1]);
                object output;
                string error;
                var status = bridge.ProgramLogin(new object[] { args[2] }, out output, out error);
                Console.WriteLine("ProgramLogin: status " + status + ", output " + Text(output) + ", error '" + error + "'");
                if (status == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
                    var result = bridge.Generic(args.Skip(3).ToArray<object>(), out output);
                    Console.WriteLine("Generic: " + result + ", output " + Text(output));
                }
            }
            catch (COMException e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
            finally
            {
                bridge.Dispose();
            }
        }

        static string Text(object value)
        {
            var items = value as object[];
            // Arrays show as bracketed lists; anything else, null included, goes through
            // Convert.ToString.
            return items != null ? "[" + string.Join(", ", items) + "]" : Convert.ToString(value);
        }
    }
}
