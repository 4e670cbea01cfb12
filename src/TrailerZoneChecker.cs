/*
 * Shows or hides a trailer's highlight object and optional sprite, and tells the fields controller
 * whether the tractor is inside this trigger zone. The highlight is cleared whenever an instrument
 * is plugged. On unplugging, it is re-evaluated from the instrument type, mission level, game
 * regime and the first field's requirement. Start runs both handlers at once and again two frames
 * later through FirstCheck, so the unplug evaluation always decides the final state.
 */
using System.Collections;
using UnityEngine;

public class TrailerZoneChecker : MonoBehaviour
{
    public GameObject trailerSprite;

    const string LAYER_NAME = "Player";
    const string VEHICLE_NAME = "HeadTracktor";

    SpriteRenderer _sr;
    TraktorInstrument _instrument;
    Field[] _fieldsRef;
    GameObject _highlightObj;

    void Start()
    {
        if (trailerSprite != null)
        {
            _sr = trailerSprite.GetComponent<SpriteRenderer>();
        }
        _instrument = transform.parent.GetComponent<TraktorInstrument>();
        _highlightObj = transform.Find("HighlightTrailer").gameObject;
        _fieldsRef = GameManager.instance.fieldsController.farmFields;

        GameManager.instance.fieldsController.TrailerPluged += FieldsController_TrailerPluged;
        GameManager.instance.fieldsController.TrailerUnpluged += FieldsController_TrailerUnpluged;

        // Оняли в чем дело(вероятно) - автозапуск свечения происходил в еще не загруженых кооректнно полях(десячтичные координаты трансформ гейм объекта).
        StartCoroutine(FirstCheck());
        FieldsController_TrailerPluged();
        FieldsController_TrailerUnpluged();
    }

    IEnumerator FirstCheck()
    {
        yield return null;
        // The two yields delay this re-evaluation by two frames after Start.
        yield return null;

        FieldsController_TrailerPluged();
        FieldsController_TrailerUnpluged();
    }

    public void OnLight()
    {
        _highlightObj.SetActive(true);
        if (_sr) _sr.enabled = true;
    }

    private void FieldsController_TrailerUnpluged()
    {
        // Доступ к боевой индикации
        if (_instrument.type == TraktorInstrumentType.Bandit750_Container)
        {
            // Bandit750_Container lights on levels 2, 4, 6 and 9; at other levels nothing changes
            // here, so it keeps its earlier state.
            if (PlayerData.missionLevel == 2 || PlayerData.missionLevel == 4 || PlayerData.missionLevel == 6 ||
                PlayerData.missionLevel == 9)
            {
                _highlightObj.SetActive(true);
                if (_sr) _sr.enabled = true;
            }
        }
        else
        {
            _highlightObj.SetActive(false);
            if (_sr) _sr.enabled = false;
        }
        // Because && binds tighter than ||, Free regime lights the highlight on its own; otherwise
        // the first field must require this instrument type and the mission level must be below 8.
        if (_fieldsRef.Length > 0 && _fieldsRef[0].fieldRequiresInstrument == _instrument.type && PlayerData.missionLevel < 8 || PlayerData.GameRegime == GameRegime.Free)
        {
            _highlightObj.SetActive(true);
            if (_sr) _sr.enabled = true;
        }
        // Месяц без техники
        if (_instrument.type == TraktorInstrumentType.Harvester)
        {
            // This check runs last, so on levels 2, 4 and 6 it turns the harvester off even when
            // the rule above turned it on.
            if (PlayerData.missionLevel == 2 || PlayerData.missionLevel == 4 || PlayerData.missionLevel == 6)
            {
                _highlightObj.SetActive(false);
                if (_sr) _sr.enabled = false;
            }
        }


    }

    void FieldsController_TrailerPluged()
    {
        _highlightObj.SetActive(false);
        if (_sr) _sr.enabled = false;
    }

    private void OnTriggerStay(Collider other)
    {
        // Fires every physics step while the object named HeadTracktor is inside, re-running the
        // fields controller's button check each time.
        if (other.gameObject.name == VEHICLE_NAME)
        {
            GameManager.instance.fieldsController.TraktorNearTrailer = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == VEHICLE_NAME)
        {
            GameManager.instance.fieldsController.TraktorNearTrailer = false;
        }
    }
}
