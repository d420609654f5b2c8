// Does the Unity player's part: starts the game at MenuScene, then reads one command a line (the
// player's mouse and keys) and prints the screen after each.
using System;
using UnityEngine;

Player.Start();
Console.Write(Player.Screen());
string line;
while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected)
    {
        Console.WriteLine("> " + line);
    }
    try
    {
        Console.Write(Player.Run(line));
    }
    catch (Exception e)
    {
        // As Unity's player does, an error in a script is logged and the game goes on.
        Console.WriteLine("error: " + e.Message);
    }
}
