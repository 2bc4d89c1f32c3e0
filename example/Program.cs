using System;
using UnityEngine;

// The start: loads the scene and plays, one input command per line, until the input ends or the game quits.
public static class Program
{
    public static void Main()
    {
        Host host = new Host();
        Print(host.Changes());
        string command;
        while (!Engine.QuitRequested && (command = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + command);
            try
            {
                Print(host.Run(command));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        if (!Engine.QuitRequested)
        {
            Engine.Quit();
        }
    }

    static void Print(System.Collections.Generic.List<string> lines)
    {
        foreach (string line in lines)
        {
            Console.WriteLine(line);
        }
    }
}
