// Device stand-in, not part of the product: a simulated valve controller that opens a
// pseudo-terminal (Linux libc) and answers the text protocol of 002's RS232 path line by line, from
// its own parameter table.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace QuavoVik.DeviceSimulator
{
    /// <summary>
    /// Start() opens the pseudo-terminal and serves it on a background thread; the program opens
    /// PortName as its serial port. Every answer is computed from the table: p: writes change it,
    /// reads and g: lists return it, in the number format that the table's two string format
    /// parameters set.
    /// </summary>
    public sealed class SimulatedDevice : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const int PartLength = 200;
        private static readonly string EndMarker = "\x1E" + "EnD" + "\x1E";

        private readonly List<DeviceParameter> _parameters = ParameterTable.Create();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly Thread _thread;
        private readonly int _master;
        private readonly int _slave;
        private volatile bool _running;
        private string _pending = EndMarker;
        private TimeSpan _restartEnd;

        public string PortName { get; private set; }

        private SimulatedDevice()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            {
                throw new IOException("No pseudo-terminal: error " + Marshal.GetLastPInvokeError());
            }
            PortName = Marshal.PtrToStringAnsi(ptsname(_master));
            // The stand-in holds the other end open itself, so the program may open and close it at
            // will; raw mode, so nothing is echoed or translated before the program sets its own.
            _slave = open(PortName, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(_slave, termios);
            cfmakeraw(termios);
            tcsetattr(_slave, 0, termios);
            _running = true;
            _thread = new Thread(Serve) { IsBackground = true, Name = "Simulated device" };
            _thread.Start();
        }

        public static SimulatedDevice Start()
        {
            return new SimulatedDevice();
        }

        /// <summary>
        /// The current value of a parameter element, as bool, byte, ushort, uint, float, double,
        /// string and so on after the parameter's type.
        /// </summary>
        public object GetValue(uint id, int index = 0)
        {
            lock (_parameters)
            {
                return Value(Find(id), index);
            }
        }

        /// <summary>
        /// Sets a parameter element, as the device itself would; the value is converted to the
        /// parameter's type.
        /// </summary>
        public void SetValue(uint id, object value, int index = 0)
        {
            lock (_parameters)
            {
                DeviceParameter parameter = Find(id);
                parameter.Values[index] = parameter.ToType(value);
            }
        }

        /// <summary>
        /// Changes the state of a parameter; the state counter moves and bit 0 of the update bitmap
        /// is set until the program writes the counter back.
        /// </summary>
        public void SetState(uint id, int state)
        {
            lock (_parameters)
            {
                Find(id).State = state;
                DeviceParameter counter = Find(ParameterTable.StateCounter);
                counter.Values[0] = (uint)counter.Values[0] + 1;
                Find(ParameterTable.UpdateBitmap).Values[0] = (uint)Find(ParameterTable.UpdateBitmap).Values[0] | 1;
            }
        }

        public void Stop()
        {
            if (_running)
            {
                _running = false;
                // A line through the other end wakes the blocked read.
                write(_slave, new byte[] { (byte)'\n' }, 1);
                _thread.Join();
                close(_slave);
                close(_master);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Serve()
        {
            var buffer = new byte[1024];
            var line = new StringBuilder();
            while (_running)
            {
                int count = (int)read(_master, buffer, buffer.Length);
                for (int i = 0; i < count && _running; i++)
                {
                    if (buffer[i] != '\n')
                    {
                        line.Append((char)buffer[i]);
                        continue;
                    }
                    // The reply ends as the request did: CRLF from Windows, LF from Linux.
                    string request = line.ToString();
                    line.Clear();
                    string ending = request.EndsWith("\r") ? "\r\n" : "\n";
                    string reply;
                    lock (_parameters)
                    {
                        // A restarting device does not answer.
                        reply = _clock.Elapsed < _restartEnd ? null : Reply(request.TrimEnd('\r'));
                    }
                    if (reply != null)
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(reply + ending);
                        write(_master, bytes, bytes.Length);
                    }
                }
                if (count <= 0)
                {
                    Thread.Sleep(10);
                }
            }
        }

        private string Reply(string request)
        {
            try
            {
                if (request.StartsWith("g:") && request.Length >= 6)
                {
                    return ListPart(request.Substring(0, 6), request.Substring(6));
                }
                if (request.StartsWith("p:") && request.Length >= 14)
                {
                    return PCommand(request);
                }
            }
            catch (FormatException)
            {
            }
            return "E:invalid command";
        }

        /// <summary>
        /// "g:CCCC[node]START" computes the list anew; each request returns the next part, the
        /// last one ending with the end marker.
        /// </summary>
        private string ListPart(string command, string node)
        {
            if (node.EndsWith("START"))
            {
                node = node.Substring(0, node.Length - 5);
                _pending = List(command.Substring(2), node.Length > 0 ? uint.Parse(node, NumberStyles.AllowHexSpecifier) : 0) + EndMarker;
            }
            string part = _pending.Length > PartLength + EndMarker.Length ? _pending.Substring(0, PartLength) : _pending;
            _pending = part.Length < _pending.Length ? _pending.Substring(part.Length) : EndMarker;
            return command + part;
        }

        private string List(string code, uint node)
        {
            switch (code)
            {
                case "1E18":
                    return Tree();
                case "1E17":
                    return Join(_parameters, p => p.State.ToString(CultureInfo.InvariantCulture));
                case "1E19":
                    return Join(_parameters, p => Text(p, p.Min) + ";" + Text(p, p.Max));
                case "1E21":
                    return Join(Entries(node), p => p == null ? ";;;;;;;;" : StaticRecord(p));
                case "1E20":
                    List<DeviceParameter> entries = Entries(node);
                    DeviceParameter own = entries.Count == 1 ? entries[0] : null;
                    if (own != null && own.ShortId == node && own.Type != DataType.String && own.Values.Length > 1)
                    {
                        return Join(Enumerable.Range(0, own.Values.Length), i => Text(own, own.Values[i]));
                    }
                    return Join(entries, p => p == null ? string.Empty : Text(p, Value(p, 0)));
                default:
                    throw new FormatException();
            }
        }

        /// <summary>
        /// Each parameter: "FA" and its short id, then a name for every tree level that differs
        /// from the previous parameter (the groups it enters, then its own name).
        /// </summary>
        private string Tree()
        {
            var text = new StringBuilder();
            uint previous = 0;
            foreach (DeviceParameter parameter in _parameters)
            {
                int length = Bytes(parameter.ShortId);
                text.Append("FA").Append(parameter.ShortId.ToString("X" + (2 * length))).Append(';');
                for (int level = 1; level <= length; level++)
                {
                    if (Prefix(parameter.Id, level) != Prefix(previous, level))
                    {
                        text.Append(level == length ? parameter.Name : ParameterTable.Groups[Prefix(parameter.Id, level)]).Append(';');
                    }
                }
                previous = parameter.Id;
            }
            return text.ToString();
        }

        private string StaticRecord(DeviceParameter p)
        {
            return string.Join(";", ((int)p.Type).ToString("X2"), p.Access.ToString("X4"), p.Options.ToString("X4"),
                p.Values.Length.ToString("X4"), "1", Text(p, p.Min), Text(p, p.Max), Text(p, p.Default),
                p.Enums == null ? string.Empty : p.Enums.Replace('=', '\x1E'));
        }

        /// <summary>
        /// Node 0 stands for all parameters, a parameter's short id for itself, and a group's for
        /// its direct children in tree order, with null for each sub-group.
        /// </summary>
        private List<DeviceParameter> Entries(uint node)
        {
            DeviceParameter own = _parameters.Find(p => p.ShortId == node);
            if (node == 0 || own != null)
            {
                return node == 0 ? _parameters : new List<DeviceParameter> { own };
            }
            int level = Bytes(node) + 1;
            var entries = new List<DeviceParameter>();
            uint last = 0;
            foreach (DeviceParameter p in _parameters)
            {
                if (Bytes(p.ShortId) >= level && Prefix(p.Id, level - 1) == node && Prefix(p.Id, level) != last)
                {
                    last = Prefix(p.Id, level);
                    entries.Add(last == p.ShortId ? p : null);
                }
            }
            return entries;
        }

        /// <summary>
        /// "p:" SS IIIIIIII XX VALUE; the reply is "p:" RR SS IIIIIIII XX DATA, RR = 00 or the error
        /// code.
        /// </summary>
        private string PCommand(string request)
        {
            const NumberStyles hex = NumberStyles.AllowHexSpecifier;
            int service = int.Parse(request.Substring(2, 2), hex);
            DeviceParameter parameter = Find(uint.Parse(request.Substring(4, 8), hex));
            int index = int.Parse(request.Substring(12, 2), hex);
            string data = string.Empty;
            int error = parameter == null ? ParameterTable.ErrorParameter : index >= parameter.Values.Length ? ParameterTable.ErrorIndex : 0;
            if (error == 0)
            {
                switch (service)
                {
                    case 0x01:
                    case 0x08:
                    case 0x2B:
                        error = Write(parameter, index, request.Substring(14));
                        break;
                    case 0x0B:
                        data = Text(parameter, Value(parameter, index));
                        break;
                    case 0x29:
                        // Compound read: the values of the parameters that this member list names.
                        IEnumerable<DeviceParameter> members = parameter.Values.Select(id => Find(Convert.ToUInt32(id))).Where(p => p != null);
                        data = Join(members, p => Text(p, Value(p, 0)));
                        break;
                    default:
                        error = ParameterTable.ErrorService;
                        break;
                }
            }
            return "p:" + error.ToString("X2") + request.Substring(2, 12) + data;
        }

        private int Write(DeviceParameter parameter, int index, string text)
        {
            object value;
            if ((parameter.Access & DeviceParameter.ReadOnly) != 0)
            {
                return ParameterTable.ErrorReadOnly;
            }
            // In Remote only the access mode itself and the connection's own parameters (group
            // 0x06: string format, update counters) take a write.
            if ((byte)Find(ParameterTable.AccessMode).Values[0] == 1 && parameter.Id != ParameterTable.AccessMode && Prefix(parameter.Id, 1) != 0x06)
            {
                return ParameterTable.ErrorAccessMode;
            }
            try
            {
                value = parameter.Parse(text, HexIntegers, HexFloats);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                return ParameterTable.ErrorValue;
            }
            if ((parameter.Min != null && Convert.ToDouble(value) < Convert.ToDouble(parameter.Min))
                || (parameter.Max != null && Convert.ToDouble(value) > Convert.ToDouble(parameter.Max)))
            {
                return ParameterTable.ErrorRange;
            }
            uint counter = parameter.Id - ParameterTable.StateCounter;
            if (counter % 0x100 == 0 && counter / 0x100 < 3)
            {
                // A counter written back unchanged acknowledges its update bit.
                if (value.Equals(parameter.Values[0]))
                {
                    Find(ParameterTable.UpdateBitmap).Values[0] = (uint)Find(ParameterTable.UpdateBitmap).Values[0] & ~(1u << (int)(counter / 0x100));
                }
            }
            else if (parameter.Id == ParameterTable.Restart && (bool)value)
            {
                // The device restarts: it is silent for half a second and counts one more start.
                _restartEnd = _clock.Elapsed + TimeSpan.FromMilliseconds(500);
                DeviceParameter startUpCounter = Find(ParameterTable.StartUpCounter);
                startUpCounter.Values[0] = (uint)startUpCounter.Values[0] + 1;
            }
            else
            {
                parameter.Values[index] = value;
            }
            return 0;
        }

        /// <summary>
        /// The device time counts task cycles; the trace log hands out one line per read while it
        /// is enabled, with literal \T (ticks), \t, \r and \n escapes.
        /// </summary>
        private object Value(DeviceParameter parameter, int index)
        {
            uint ticks = (uint)(_clock.Elapsed.TotalSeconds / (double)Find(ParameterTable.TaskCycleTime).Values[0]);
            switch (parameter.Id)
            {
                case ParameterTable.Timetick:
                    return ticks;
                case ParameterTable.TraceLogData:
                    return (bool)Find(ParameterTable.TraceLogEnable).Values[0]
                        ? string.Format(CultureInfo.InvariantCulture, @"\T{0:X8}\t{1}\t{2}\r\n", ticks, Find(ParameterTable.ActualPosition).Values[0], Find(ParameterTable.Pressure).Values[0])
                        : string.Empty;
                default:
                    return parameter.Values[index];
            }
        }

        private bool HexIntegers
        {
            get { return (byte)Find(ParameterTable.IntegerFormat).Values[0] != 0; }
        }

        private bool HexFloats
        {
            get { return (byte)Find(ParameterTable.FloatFormat).Values[0] != 0; }
        }

        private string Text(DeviceParameter parameter, object value)
        {
            return value == null ? string.Empty : parameter.Format(value, HexIntegers, HexFloats);
        }

        private DeviceParameter Find(uint id)
        {
            return _parameters.Find(p => p.Id == id);
        }

        private static string Join<T>(IEnumerable<T> items, Func<T, string> text)
        {
            return string.Concat(items.Select(item => text(item) + ";"));
        }

        /// <summary>
        /// Bytes of a short id: 0x0F0B gives 2.
        /// </summary>
        private static int Bytes(uint shortId)
        {
            int bytes = 1;
            while ((shortId >>= 8) != 0)
            {
                bytes++;
            }
            return bytes;
        }

        /// <summary>
        /// The first bytes of a full id: 0x1E010102 and 2 give 0x1E01.
        /// </summary>
        private static uint Prefix(uint id, int bytes)
        {
            return bytes == 0 ? 0 : id >> (8 * (4 - bytes));
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);

        [DllImport("libc")]
        private static extern int tcsetattr(int fd, int actions, byte[] termios);

        [DllImport("libc", SetLastError = true)]
        private static extern nint read(int fd, byte[] buffer, nint count);

        [DllImport("libc", SetLastError = true)]
        private static extern nint write(int fd, byte[] buffer, nint count);

        [DllImport("libc")]
        private static extern int close(int fd);
    }
}
