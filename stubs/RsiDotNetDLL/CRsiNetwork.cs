// Stand-in for the reader SDK (RsiDotNetDLL): the network whose link carries its readers' commands.
namespace RecogSys.RdrAccess
{
    public class CRsiNetwork
    {
        internal CRsiComWinsock com;

        public void Attach(CRsiHandReader reader)
        {
            reader.network = this;
        }

        public void SetCom(CRsiComWinsock com)
        {
            this.com = com;
        }

        public void Detach(CRsiHandReader reader)
        {
            if (reader.network == this)
            {
                reader.network = null;
            }
        }
    }
}
