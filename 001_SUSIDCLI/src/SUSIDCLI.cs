/*
 * Reads the binary PingID value from the WindowsUpdate key under HKEY_LOCAL_MACHINE on the
 * computer named by the first argument and prints it as one uppercase hex string. With no
 * arguments it prints usage instead. Pause switches console input to single-key, no-echo mode so
 * that one keypress continues.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
namespace SUSIDCLI {
    class SUSIDCLI {
        private const uint STD_INPUT_HANDLE = unchecked((uint)-10);
        private const uint ENABLE_LINE_INPUT = 0x0002;
        private const uint ENABLE_ECHO_INPUT = 0x0004; 
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

        [DllImport("kernel32", SetLastError = true, ExactSpelling = true)]
        static extern IntPtr GetStdHandle(uint nStdHandle);
        [DllImport("kernel32", SetLastError = true, ExactSpelling = true)]
        static extern bool GetConsoleMode(IntPtr hConsoleHandle, out uint lpMode);
        [DllImport("kernel32", SetLastError = true, ExactSpelling = true)]
        static extern bool SetConsoleMode(IntPtr hConsoleHandle, uint dwMode);
        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments the program shows help and exits without touching any registry.
            if (args.Length == 0)
            {
                ShowHelp();
            }
            else
            {
                string strByteToString = "";
                string strReturn = "";
                try
                {
                    string strComputer = args[0].ToString();
                    RegistryKey RegKey;
                    // The first argument may be a computer name or an address. A connection or
                    // permission failure throws here and is printed by the catch below.
                    RegistryKey HKLMKey = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, strComputer);
                    string sPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate";
                    RegKey = HKLMKey.OpenSubKey(sPath);
                    //We are using the get value, because get default was not found on 2k server.
                    Byte[] RegVal = (Byte[])RegKey.GetValue("PingID");
                    // GetValue returns null when PingID is absent. If the WindowsUpdate subkey
                    // itself is missing, RegKey is null and the call above throws instead. A value
                    // that is not binary makes the cast throw.
                    if (RegVal == null)
                    {
                        Pause("Registry key was not found or access was denied.\nPress any key to continue...");
                    }
                    else
                    {
                        // Each byte becomes exactly two hex digits, appended in order. For
                        // example, 7 gives "07" through the padded branch, and 10 has the
                        // two-character decimal form "10", so it gives "0A". The bytes {7, 10}
                        // therefore print "070A".
                        for (int x = 0; x < RegVal.Length; x++)
                        {
                            if (RegVal[x].ToString().Length == 1)
                            {
                                strByteToString = "0" + string.Format("{0:X}", RegVal[x]);
                            }
                            else
                            {
                                strByteToString = string.Format("{0:X2}", RegVal[x]);
                            }
                            strReturn = strReturn + strByteToString;
                        }
                        // No newline is written after the hex string.
                        Console.Write(strReturn);
                    }
                }
                catch(Exception errorTrap)
                {
                    // The full exception text is printed, including its stack trace.
                    Console.WriteLine(errorTrap.ToString());
                }
            }
        }
        private static void ShowHelp()
        {
            Console.WriteLine("SUS Client ID");
            Console.WriteLine("Usage:  susid <computername or address>");
            Console.WriteLine("Example:  susid 10.10.10.1");
            Console.WriteLine("Example:  susid server1");
            Pause("Press any key to continue...");
        }
        private static void Pause(string sMsg)
        {
            // The message is shown and a key awaited only if the input handle is valid and its
            // console mode can be read and then set. Otherwise Pause returns silently, for example
            // when input is redirected.
            IntPtr hConsoleInput = GetStdHandle(STD_INPUT_HANDLE);
            if (hConsoleInput != INVALID_HANDLE_VALUE)
            {
                uint mode;
                if (GetConsoleMode(hConsoleInput, out mode))
                {
                    // clear ENABLE_ECHO_INPUT and ENABLE_LINE_INPUT bits
                    mode &= ~(ENABLE_ECHO_INPUT | ENABLE_LINE_INPUT);
                    if (SetConsoleMode(hConsoleInput, mode))
                    {
                        Console.Write(sMsg);
                        // With line input cleared, Read returns after a single key rather than
                        // waiting for Enter.
                        Console.Read();
                        Console.WriteLine();
                    }
                }
            }
        }

    }
}
