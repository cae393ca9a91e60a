// Stand-in for the reader SDK (RsiDotNetDLL): its Class1, which the program only creates.
namespace RsiDotNetDLL
{
    public class Class1
    {
    }
}
