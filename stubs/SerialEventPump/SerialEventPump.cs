// Stands in for the part of the Windows serial driver that raises SerialPort.DataReceived, which
// Mono never raises. It watches the SerialPort fields of the open forms and, once bytes have
// arrived on an open port and no more come for a moment, raises DataReceived for that port on a
// worker thread, as Windows does. Main starts the pump and then ReaderConfig's own Program.Main.
using System;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SerialEventPump
{
    public static class Pump
    {
        private const int QuietMilliseconds = 60;
        private static Thread thread;

        [STAThread]
        public static void Main()
        {
            Start();
            typeof(ReaderConfig.Form1).Assembly.EntryPoint.Invoke(null, null);
        }

        public static void Start()
        {
            if (thread != null) return;
            thread = new Thread(Run) { IsBackground = true, Name = "serial event pump" };
            thread.Start();
        }

        private static void Run()
        {
            var raise = typeof(SerialPort).GetMethod("OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerialDataReceivedEventArgs) }, null);
            var arguments = typeof(SerialDataReceivedEventArgs).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(SerialData) }, null);
            while (true)
            {
                Thread.Sleep(20);
                foreach (var port in OpenPorts())
                {
                    try
                    {
                        int count = port.BytesToRead;
                        if (count == 0) continue;
                        Thread.Sleep(QuietMilliseconds);
                        if (port.IsOpen && port.BytesToRead == count)
                        {
                            raise.Invoke(port, new[] { arguments.Invoke(new object[] { SerialData.Chars }) });
                        }
                    }
                    catch (Exception exception)
                    {
                        Console.Error.WriteLine("serial event pump: " + exception.GetBaseException().Message);
                    }
                }
            }
        }

        private static SerialPort[] OpenPorts()
        {
            Form[] forms;
            try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return new SerialPort[0]; }
            return forms.SelectMany(form => form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                    .Where(field => field.FieldType == typeof(SerialPort))
                    .Select(field => field.GetValue(form) as SerialPort))
                .Where(port => port != null && port.IsOpen).ToArray();
        }
    }
}
