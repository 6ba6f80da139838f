using System;
using UnityEngine;
using Xunit;

public class TopTests : GameTest
{
	[Fact]
	public void Explore()
	{
		ReachTop();
		Player.Wait(5);
		System.IO.File.WriteAllText("/tmp/work-top/show.txt", Player.Show());
	}
}
