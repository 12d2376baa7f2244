/*
 * Unity component whose Start and Update are both empty, so attaching it adds no behaviour.
 */
using UnityEngine;

public class ButtonSpriteInfo : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
