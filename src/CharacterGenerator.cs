/*
 * An empty component that Unity also runs in edit mode; it defines no fields and no behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterGenerator : MonoBehaviour
{
}
