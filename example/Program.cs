// Plays the game from a terminal: one typed command a line, the screen printed after each.
using System;
using UnityEngine;

Console.Write(Example.Start());
string line;
while(!Engine.quit && (line = Console.ReadLine()) != null)
{
    Console.Write(Example.Command(line));
}
