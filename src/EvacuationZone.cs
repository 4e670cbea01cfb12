/*
 * An empty component with no behaviour, usable only as a marker.
 */
using UnityEngine;

public class EvacuationZone : MonoBehaviour
{
}
