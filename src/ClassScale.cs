/*
 * Finds and reads a weighing device on a serial port. AutoConnect tries each port at 115200 baud
 * and keeps the first port whose opening line contains Weight. Weight then reads one line and
 * returns the whole-number part of the value. It returns an empty string for any other kind of
 * line and ERROR when reading fails. Close releases the port, and the finalizer calls Close as
 * well.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;

namespace JaldeRo
{
    class ClassScale
    {
        SerialPort serialPort;

        string[] odpovede = {
"DordeLix_s_r_o_JaldeRo_sk_vaha_v1",
"Reading settings from EEPROM",
"Ready",
"Weight is not 0. Updating old value by: ",
"Writing default settings to EEPROM",
"Weight: " };

        string WEIGHT = "Weight";
        public string ERROR = "Err";



        public ClassScale()
        {
        }

        ~ClassScale()
        {
            Close();
        }

        public bool IsActive { get { return serialPort != null && serialPort.IsOpen; } }

        public void Close()
        {
            serialPort?.Close();
            serialPort = null;
        }

        /// <summary>
        /// With no port, the null-conditional yields null, which is not 0, so this reports true.
        /// Weight then skips the discard and fails on ReadLine, returning ERROR.
        /// </summary>
        private bool DiscardInBufferRequired() { return serialPort?.BytesToRead != 0; }  

        private bool DiscardOutBufferRequired() { return serialPort?.BytesToWrite != 0; }

        public void AutoConnect()
        {
            List<string> sp = new List<string>(SerialPort.GetPortNames());

            // porty sa prechadzaju od konca
            sp.Reverse();

            foreach (string ComPort in sp)
            {
                try
                {
                    serialPort = new SerialPort(ComPort, 115200);
                    // ak nie je, tak ReadTimeout = -1 .. Default
                    serialPort.ReadTimeout = 700;
                    serialPort.Open();

                    // The first line read must contain "Weight" to accept the port; anything else
                    // closes the port and tries the next one.
                    if (serialPort.ReadLine().Contains(WEIGHT))
                    {
                        return;
                    }
                    Close();
                }
                catch
                {
                    serialPort?.Close();
                    serialPort = null;
                }
            }
        }

        public string Weight()
        {
            try
            {
                if (DiscardInBufferRequired())
                {
                    // Dropping buffered input makes ReadLine wait for a fresh reading instead of
                    // returning an old one.
                    serialPort?.DiscardInBuffer(); // vyprazdni buffer od starej vahy
                }

                string[] w = serialPort.ReadLine().Split(':');
                if (w.Length<2 || !w[0].EndsWith(WEIGHT))
                {
                    return "";
                }
                // Truncates the value rather than rounding it. For example, "Weight: 123.45" gives
                // "123".
                w = w[1].Trim().Split('.');
                return w[0].Trim();
            }
            catch
            {
                return ERROR;
            }
        }
    }
}
