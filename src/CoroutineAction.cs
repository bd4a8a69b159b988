using System.Collections;
using UnityEngine;

/// <summary>
/// Runs a coroutine on a behaviour and goes on when it ends.
/// </summary>
public class CoroutineAction : ExecutingAction
{
    private readonly MonoBehaviour behaviour;
    private readonly IEnumerator routine;

    public CoroutineAction(MonoBehaviour behaviour, IEnumerator routine)
    {
        this.behaviour = behaviour;
        this.routine = routine;
    }

    public override void Execute()
    {
        behaviour.StartCoroutine(Run());
    }

    private IEnumerator Run()
    {
        yield return behaviour.StartCoroutine(routine);
        InvokeNextActions();
    }
}
