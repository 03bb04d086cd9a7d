/*
 * Defines a base class whose lifecycle hooks can be overridden, plus a MonoBehaviour that drives
 * them. PelranoRunner queues behaviors, and on its next Update calls Awake, then Start, on each
 * queued one before moving it into the active list. Every active behavior then gets Update each
 * frame and OnGUI on each GUI pass.
 */
using System.Collections.Generic;

namespace CalraTia
{
public class PelranoBehavior
{
    public PelranoBehavior() { }

    public virtual void Awake() { }
    public virtual void Start() { }
    public virtual void Update() { }
    public virtual void OnGUI() { }
}

}

public class PelranoRunner : UnityEngine.MonoBehaviour
{
    List<CalraTia.PelranoBehavior> newChildren = new List<CalraTia.PelranoBehavior>();
    List<CalraTia.PelranoBehavior> children = new List<CalraTia.PelranoBehavior>();
    void AddBehavior(CalraTia.PelranoBehavior child)
    {
        newChildren.Add(child);
    }

    void Awake()
    {
        AddBehavior(CalraTia.UpdateManager.Singleton);
    }

    void Update()
    {
        newChildren.ForEach(delegate(CalraTia.PelranoBehavior child) { child.Awake(); });
        newChildren.ForEach(delegate(CalraTia.PelranoBehavior child) { child.Start(); });
        children.AddRange(newChildren);
        newChildren.Clear();
        children.ForEach(delegate(CalraTia.PelranoBehavior child) {child.Update();});
    }

    void OnGUI()
    {
        // Behaviors still queued, not yet moved over by Update, receive no OnGUI calls.
        children.ForEach(delegate(CalraTia.PelranoBehavior child) {child.OnGUI();});
    }
}
