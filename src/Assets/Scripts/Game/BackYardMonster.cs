using UnityEngine;

/// <summary>
/// The big character in the back yard; its state drives the Animator's "state" parameter.
/// </summary>
public class BackYardMonster : MonoBehaviour
{
    private int _state;

    public int state
    {
        get
        {
            return _state;
        }
        set
        {
            _state = value;
            GetComponent<Animator>().SetInteger("state", value);
        }
    }
}
