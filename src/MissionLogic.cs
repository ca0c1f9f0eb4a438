using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One node of a mission's script. On each logic step an active node checks its conditions and,
/// when all of them hold (a node without conditions always fires), executes its actions in order.
/// A node stays active after it fires, so it fires again on a later step while its conditions
/// hold; actions switch nodes on and off (activateNode, deactivateNode) or stop the whole script
/// (Mission.StopLogic deactivates every node; the running step then goes no further).
/// A logic step runs for every node at the start of each turn (Mission.StartTurn calls StepAll),
/// and for one node when it receives StepLogic (the triggerNode action). A node that an action
/// activates during a step is checked in that same step, after the others, so chains of nodes run
/// at once; each node runs at most once a step.
/// Whether a condition holds and what an action does are decided by Check and Execute alone. Their
/// CheckData (editor-time validation that only logs) still runs, so bad data is logged: for the
/// conditions once, at the first step, and for an action before each time it is executed.
/// </summary>
[System.Serializable]
public class MissionLogic : MonoBehaviour
{
	public const string NO_GAME_OBJECT = "No object in logic.";
	public const string NO_LOGIC_COMPLEX_DATA = "Object has no LogicComplexData component.";
	public const string INCOMPLETE_LOGIC_DATA = "LogicComplexData is incomplete.";

	/// <summary>
	/// Whether the node takes part in the steps; the scene sets where the script starts.
	/// </summary>
	public bool active = true;
	public Condition[] conditions;
	public Action[] actions;

	// Set once the conditions' data was checked.
	bool conditionsChecked;
	int lastStep = -1;

	static List<MissionLogic> nodes = new List<MissionLogic>();
	static List<MissionLogic> pending = new List<MissionLogic>();
	static bool stepping;
	static int stepNum;

	public virtual void Awake()
	{
		nodes.Add(this);
	}

	public virtual void OnDestroy()
	{
		nodes.Remove(this);
	}

	public virtual bool IsNodeActive()
	{
		return active;
	}

	public virtual void ActiveNode()
	{
		active = true;
		// Activated during a step: checked later in the same step.
		if (stepping && lastStep != stepNum)
			pending.Add(this);
	}

	public virtual void DeactiveNode()
	{
		active = false;
	}

	/// <summary>
	/// Runs this node now when it is active, as part of the running step or as a step of its own.
	/// </summary>
	public virtual void StepLogic()
	{
		if (stepping)
		{
			if (active && lastStep != stepNum)
				Run();
			return;
		}
		RunStep(new MissionLogic[] { this });
	}

	/// <summary>
	/// One logic step of the mission: every active node is checked.
	/// </summary>
	public static void StepAll()
	{
		nodes.RemoveAll(n => !n);
		if (stepping)
		{
			pending.AddRange(nodes);
			return;
		}
		// The first step finds the units of the scene in place, so the conditions of every node,
		// active or not, are checked then.
		foreach (MissionLogic n in nodes.ToArray())
			n.CheckConditions();
		RunStep(nodes.ToArray());
	}

	static void RunStep(MissionLogic[] first)
	{
		stepping = true;
		stepNum++;
		pending.Clear();
		pending.AddRange(first);
		try
		{
			// pending grows while nodes get activated.
			for (int i = 0; i < pending.Count; i++)
			{
				MissionLogic n = pending[i];
				if (n && n.active && n.lastStep != stepNum)
					n.Run();
			}
		}
		finally
		{
			pending.Clear();
			stepping = false;
		}
	}

	void Run()
	{
		lastStep = stepNum;
		CheckConditions();

		if (conditions != null)
		{
			for (int i = 0; i < conditions.Length; i++)
			{
				if (conditions[i] == null)
					continue;
				if (!conditions[i].Check())
					return;
			}
		}

		if (actions == null)
			return;
		foreach (Action a in actions)
		{
			if (a == null)
				continue;
			a.CheckData();
			a.Execute();
		}
	}

	void CheckConditions()
	{
		if (conditionsChecked || conditions == null)
			return;
		conditionsChecked = true;
		foreach (Condition c in conditions)
		{
			if (c != null)
				c.CheckData();
		}
	}
}
