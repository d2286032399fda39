// The start: loads the game's main scene and plays it with the commands typed on standard input.
using System;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scene.Load();
        Player.Frames(1);
        Console.WriteLine("The game is running. " + Player.Run("help"));
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string answer = Player.Run(line);
            if (answer.Length > 0)
            {
                Console.WriteLine(answer.TrimEnd());
            }
        }
        Player.Quit();
    }
}
