using StandIn;
using UnityEngine;
using Xunit;

public class ClickForwarderTests
{
	public ClickForwarderTests() { Fixture.NewStart(); }

	/// <summary>
	/// The handlers are private and are reached only by name through SendMessage.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public int calls, lastParam = -1;
		void Pressed() { calls++; }
		void PressedWith(int p) { calls++; lastParam = p; }
	}

	[Fact]
	public void IntForwarderSendsItsParamToTheTarget()
	{
		Receiver target = new GameObject("target").AddComponent<Receiver>();
		GameObject button = new GameObject("button");
		MUI_click_CallFunction_Int_OpenUrl click = button.AddComponent<MUI_click_CallFunction_Int_OpenUrl>();
		click.objectToCall = target.gameObject;
		click.functionToCall = "PressedWith";
		// The parameter is stored now and passed on with the click.
		button.SendMessage("MUI_SetParam", 7);
		button.SendMessage("Click");
		Assert.Equal(1, target.calls);
		Assert.Equal(7, target.lastParam);
	}

	[Fact]
	public void ForwarderCallsTheTargetAndReportsAMissingOne()
	{
		Receiver target = new GameObject("target").AddComponent<Receiver>();
		GameObject button = new GameObject("button");
		MUI_click_CallFunction_OpenUrl click = button.AddComponent<MUI_click_CallFunction_OpenUrl>();
		click.objectToCall = target.gameObject;
		click.functionToCall = "Pressed";
		button.SendMessage("Click");
		Assert.Equal(1, target.calls);
		Assert.Empty(EngineHost.Errors());

		// With no target, nothing is called and an error naming the button is logged.
		click.objectToCall = null;
		button.SendMessage("Click");
		Assert.Equal(1, target.calls);
		Assert.Contains("Error: button - MUI:  no object to call", EngineHost.log);
	}
}
