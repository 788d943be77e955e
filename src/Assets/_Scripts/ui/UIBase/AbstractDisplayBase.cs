/*
 * Forwards each Unity lifecycle callback to a matching protected virtual hook, so subclasses
 * override the underscore methods instead of the Unity messages themselves.
 */
using UnityEngine;

public class AbstractDisplayBase : MonoBehaviour {

    void Awake()
    {
        _Awake();
    }

    void OnDisable()
    {
        _OnDisable();
    }

    void OnEnable()
    {
        _OnEnable();
    }

    void OnDestroy()
    {
        _OnDestroy();
    }

    // Use this for initialization
    void Start () {
        _Start();
    }
	
	protected virtual void _Awake(){}
	protected virtual void _OnDisable(){}
	protected virtual void _OnEnable(){}
    protected virtual void _Start() { }
	protected virtual void _OnDestroy(){}
}
