/*
 * Keeps this object's position and a text label's content and colour in step through a NetObject
 * component. Init wires the handlers: the NetObject pulls the current position from
 * OnGetDataForUpdate and hands received positions to DataUpdated. Events with index 1 carry the
 * label's text and colour. Update moves the object from input while it is selected, then eases the
 * visual child back.
 */
using UnityEngine;
using TMPro;
using MessagePack;

public class TestSyncObj : MonoBehaviour
{
	[MessagePackObject(false)] public class AutoUpadateClass
	{
		[Key("0")] public Vector2 pos;
	}

	[MessagePackObject(false)] public class EventClass
	{
		[Key("0")] public string someName;
		[Key("1")] public Color color;
	}

	public float lerpkoef;
	public Transform visObj;
	public TMP_Text testText;
	bool sellectedToCtrl;
	public bool autoupdate;
	NetObject rtObj;

	AutoUpadateClass autoUpdateClass = new AutoUpadateClass();
	EventClass eventClass = new EventClass();

	public void SendEvt()
	{
		eventClass.color = testText.color;
		eventClass.someName = testText.text;
		// The event payload is serialized with LZ4 compression and then encoded. ReceiveEvent
		// reverses these steps in the opposite order, with the same key.
		rtObj.SendEvent(1, SimpleCryptor.Encode(MessagePack.LZ4MessagePackSerializer.Serialize(eventClass), "SECRET_KEY_PLACEHOLDER"), false);
	}

	void ReceiveEvent(int evtIndex, byte[] evtData, int senderPeer)
	{
		if (evtIndex == 1)
		{
			eventClass = MessagePack.LZ4MessagePackSerializer.Deserialize<EventClass>(SimpleCryptor.Decode(evtData, "SECRET_KEY_PLACEHOLDER"));
			testText.color = eventClass.color;
			testText.text = eventClass.someName;
		}
	}

	public void SelleecetToCtrl()
	{
		sellectedToCtrl = !sellectedToCtrl;
		// Automatic updates follow the selection state, and Update copies this flag to rtObj every
		// frame.
		autoupdate = sellectedToCtrl;
	}

	public void Init()
	{
		rtObj = GetComponent<NetObject>();

		if (rtObj != null)
		{
			rtObj.EventReceivedEvt += ReceiveEvent;
			rtObj.DataUpdatedEvt = DataUpdated;
			rtObj.BuildDataForUpdate = OnGetDataForUpdate;
		}
	}

	byte[] OnGetDataForUpdate()
	{
		autoUpdateClass.pos = transform.position;
		return MessagePack.MessagePackSerializer.Serialize<AutoUpadateClass>(autoUpdateClass);
	}

	void DataUpdated(byte[] data)
	{
		autoUpdateClass = MessagePack.MessagePackSerializer.Deserialize<AutoUpadateClass>(data);

		Vector3 visPos = visObj.position;

		// Moving the parent would drag the child along with it. Restoring the child's saved world
		// position lets the Lerp in Update glide it to the new spot.
		transform.position = autoUpdateClass.pos;

		visObj.position = visPos;
	}

	void Update()
	{
		if (sellectedToCtrl == true)
		{
			var pos = transform.position;

			// At a full axis value this moves 3 units per second.
			pos.x += Input.GetAxis("Horizontal") * Time.deltaTime * 3.0f;
			pos.y += Input.GetAxis("Vertical") * Time.deltaTime * 3.0f;

			transform.position = pos;
		}

		// Because this uses unscaled time, the easing continues even when the time scale is zero.
		visObj.localPosition = Vector3.Lerp(visObj.localPosition, Const.V3_ZERO, Time.unscaledDeltaTime * lerpkoef);

		if (rtObj != null) { rtObj.rtObjAutoUpdate = autoupdate; }
	}

	void OnDestroy()
	{
		if (rtObj != null)
		{ rtObj.EventReceivedEvt -= ReceiveEvent; }
	}
}
