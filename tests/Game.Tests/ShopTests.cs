using System;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
	[Fact]
	public void Explore()
	{
		ReachTop();
		Player.Wait(3);
		Assert.True(Player.Tap("Footer", "OnClickShop"));
		Player.Wait(5);
		Console.Error.WriteLine(Player.Show());
	}
}
