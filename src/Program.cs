/*
 * Entry point that creates the game, runs its loop and disposes the game once Run returns.
 */
using System;

namespace DSYS
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            using (var game = new Game1())
                game.Run();
        }
    }
}
