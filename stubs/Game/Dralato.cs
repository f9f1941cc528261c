// Stand-in for the Dralato game: prints the arguments the launcher started it with.
using System;

public class Dralato
{
	static void Main(string[] args)
	{
		Console.WriteLine("[Dralato] started with: " + string.Join(" ", args));
	}
}
