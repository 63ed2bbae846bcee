// Part of the stand-in for the Lucy backend.
namespace LucyApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            LucyApiServer.Create(args).Run();
        }
    }
}
