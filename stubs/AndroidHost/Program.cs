// Stands in for Android starting the dalmedor app (the phone's system): see Phone. Runs until its
// standard input closes.
using System;
using AndroidHost;

Phone.Start(Console.Out);
while (Console.In.ReadLine() != null)
{
}
