using System;
using System.Drawing.Imaging;
using Robocode;

namespace RalvaTo.Example
{
    /// <summary>
    /// Puts BubbleBee in one battle against a still rival and a moving one, then prints what happened
    /// and saves the last painted frame as battle.png.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            BubbleBee robot = new BubbleBee();
            Battle battle = new Battle(robot, 800, 600, 300, 300, 200);
            battle.AddRival("Sitter", 300, 420, 0, 0);
            battle.AddRival("Walker", 600, 150, 0, 4);
            battle.ScriptHit(60, "Walker");
            battle.ScriptDeath(120, "Walker");
            battle.Run();

            Console.WriteLine("Turns run: {0}", robot.Time);
            Console.WriteLine("BubbleBee at ({0:F1}, {1:F1})", robot.X, robot.Y);
            Console.WriteLine("Shots fired: {0}", battle.Shots.Count);
            foreach (Shot shot in battle.Shots)
                Console.WriteLine("  turn {0}: power {1:F2}", shot.Turn, shot.Power);
            battle.Frame.Save("battle.png", ImageFormat.Png);
        }
    }
}
