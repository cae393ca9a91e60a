// Stand-in for the reader SDK (RsiDotNetDLL): the reader's status and datalogs.
namespace RecogSys.RdrAccess
{
    public class RSI_STATUS
    {
        public int dlog_rdy;
    }

    // Starts at 1, so that a datalog never filled matches neither format.
    public enum RSI_DATALOG_FORMAT
    {
        DLGFMT_ACCESS = 1,
        DLGFMT_ENROLL
    }

    public class RSI_USER_ID
    {
        private string id;

        public RSI_USER_ID(string id)
        {
            this.id = id;
        }

        public string GetID()
        {
            return id;
        }
    }

    public class RSI_TIME_STAMP
    {
        public int year, month, day, hour, minute;
    }

    public class RSI_DATALOG
    {
        public RSI_DATALOG_FORMAT format;
        public int taCode;
        public RSI_USER_ID pOperand, pOperator;
        public RSI_TIME_STAMP pTimestamp;
    }
}
