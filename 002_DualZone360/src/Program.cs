namespace DualZone360
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns.
            using (DualZone360.DualZone game = new DualZone360.DualZone())
                game.Run();
        }
    }
}
