// Stand-in for the reader SDK (RsiDotNetDLL): a hand reader's commands. Each returns 1 on success,
// 0 when the reader has nothing to give or the exchange fails.
using System;
using System.Globalization;

namespace RecogSys.RdrAccess
{
    public class CRsiHandReader
    {
        internal CRsiNetwork network;
        private int address;

        public void SetAddress(int address)
        {
            this.address = address;
        }

        public int CmdGetStatus(RSI_STATUS status)
        {
            int ready;
            if (!int.TryParse(Send("STATUS"), out ready))
            {
                return 0;
            }
            status.dlog_rdy = ready;
            return 1;
        }

        public int CmdGetDatalog(RSI_DATALOG datalog)
        {
            return Read("GET", datalog);
        }

        public int CmdGetPreviousDatalog(RSI_DATALOG datalog)
        {
            return Read("PREV", datalog);
        }

        // A datalog travels as ACCESS|ENROLL,<user id>,<taCode>,<yyyy-MM-dd HH:mm>[,<operator id>].
        private int Read(string command, RSI_DATALOG datalog)
        {
            string line = Send(command);
            if (string.IsNullOrEmpty(line))
            {
                return 0;
            }
            string[] fields = line.Split(',');
            DateTime time = DateTime.ParseExact(fields[3], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            datalog.format = (RSI_DATALOG_FORMAT)Enum.Parse(typeof(RSI_DATALOG_FORMAT), "DLGFMT_" + fields[0]);
            datalog.pOperand = new RSI_USER_ID(fields[1]);
            datalog.taCode = int.Parse(fields[2]);
            datalog.pTimestamp = new RSI_TIME_STAMP { year = time.Year, month = time.Month, day = time.Day, hour = time.Hour, minute = time.Minute };
            datalog.pOperator = new RSI_USER_ID(fields.Length > 4 ? fields[4] : "");
            return 1;
        }

        private string Send(string command)
        {
            if (network == null || network.com == null)
            {
                return null;
            }
            return network.com.Send(address + " " + command);
        }
    }
}
