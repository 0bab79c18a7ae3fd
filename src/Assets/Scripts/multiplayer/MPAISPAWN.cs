/*
 * Marks a bot spawn slot as free or taken and holds its checkpoint.
 */
using UnityEngine;

public class MPAISPAWN : MonoBehaviour {

    public GameObject checkpoint;
    public bool free = true;
}
