using UnityEngine;

// Состояние эвакуации машины: прицеплена к эвакуатору или нет.
public class CarEvacuation : MonoBehaviour
{
    public EvacuationState State { get; set; }
}
