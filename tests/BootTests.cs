// Jobs 1-6: start-up (account, server stops, rejoin, gifts, news, customer code).
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void NewInstallCreatesTheUserAndShowsTheCustomerCode()
	{
		World.NewDevice();
		Application.LoadLevel("Boot");
		var boot = (BootController)null;
		Assert.True(World.Run(() => (boot = World.Find<BootController>()) != null && World.State(boot) == "VIEW_INHERIT_CODE"));
		World.Frames(30);
		Assert.NotEqual("-1", UserData.instance.userInfo.userId);
		Assert.False(string.IsNullOrEmpty(UserData.instance.inheritCode));
		Assert.Contains(UserData.instance.inheritCode, World.Screen());
	}
}
