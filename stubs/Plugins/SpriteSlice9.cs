// Stand-in for the SpriteSlice9 nine-slice sprite plug-in: the component is there, it draws nothing.
using UnityEngine;

public class SpriteSlice9 : MonoBehaviour
{
}
