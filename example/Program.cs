/*
 * Runs a Demo on the console, executing each input line until input ends.
 */
using System;

namespace Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var demo = new Demo(args, Console.Out);
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				demo.Execute(line);
			}
		}
	}
}
