/*
 * Counts pressed inputs: Increment emits ConditionMet when the count reaches CountOfButtons
 * exactly, and Decrement emits ConditionNotMet whenever the count then differs from it.
 */
using Godot;

public partial class And : Node
{
	[Signal]
	public delegate void ConditionMetEventHandler();
	
	[Signal]
	public delegate void ConditionNotMetEventHandler();




	[Export]
	public int CountOfButtons = 2;

	private int _buttons;

	public void Increment()
	{
		_buttons+=1;
		GD.Print($"Increment {_buttons}/{CountOfButtons}");
		if(_buttons == CountOfButtons)
		{
			EmitSignal(SignalName.ConditionMet);
		}
	}

	public void Decrement()
	{
		// Nothing clamps the count, so extra decrements take it below zero.
		_buttons-=1;
		GD.Print($"Decrement {_buttons}/{CountOfButtons}");
		if(_buttons != CountOfButtons)
		{
			EmitSignal(SignalName.ConditionNotMet);
		}
	}
}
