// The start of the game: the host's part. Registers the levels and runs the engine stand-in's
// console player on the first one (commands on standard input, see README.md).
using System;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static void Main()
		{
			GameLevels.Register();
			StandIn.LoadFirstLevel();
			StandIn.RunConsole(Console.In, Console.Out);
		}
	}
}
