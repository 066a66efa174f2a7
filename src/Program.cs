/*
 * Program entry point: creates the game, runs its loop, then disposes it.
 */
using Microsoft.Xna.Framework;

namespace Minetix.Slink
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (SlinkGame game = new SlinkGame())
            {
                game.Run();
            }
        }
    }
}
