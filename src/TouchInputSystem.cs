/*
 * Collects touches each frame from input proxies and passes them to registered receivers in
 * priority order. Init creates the lists, and Setup adds one device proxy chosen by ForceTouchMode
 * or device type, plus a separate fake proxy. Tick ticks the receivers and clears the shared
 * activeTouches list. Proxies then refill that list through SubmitTouch, and if any proxy asks for
 * input the list goes to each receiver. ReleaseAll sets a flag so the next Tick sends receivers
 * one empty list instead. Fake mode deactivates, waits a frame, swaps the proxy list and
 * reactivates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System.Linq;

[System.Serializable]
public class TouchInputSystem : SubComponent {
	
	/// <summary>
	/// Proxies feed touches back through SubmitTouch. Update returns true when receivers should get
	/// OnInput this frame, and only the release pass in Tick passes allowNewTouches as false.
	/// </summary>
	public interface InputProxy {
		bool Update(bool allowNewTouches = true);
		void ReleaseAllTouches();
		void ReleaseTouch(TiTouch touch);
	}

	public delegate bool TouchCondition(TiTouch touch);



	public static TouchInputSystem system;
	

	public bool ForceTouchMode = false;

	private FakeInputProxy fakeInputProxy;

	private List<InputProxy> fakeProxies;
	private List<InputProxy> normalProxies;
	private List<InputProxy> proxies;
	private List<TiTouch> activeTouches;

	public override void Init() {
		TouchInputSystem.system = this;
		// proxies starts as the same list object as normalProxies, so device input is used until
		// fake mode swaps the reference.
		this.proxies = this.normalProxies = new List<InputProxy>();
		this.fakeProxies = new List<InputProxy>();
		this.receivers = new List<TouchReceiver>();
		this.activeTouches = new List<TiTouch>();
	}
	public override void Setup () {
		running = true;
		// A device type other than Desktop or Handheld gets no normal proxy, so in that case only
		// fake mode produces touches.
		if(this.ForceTouchMode)
			this.normalProxies.Add(new global::InputProxy(this));
		else
		switch(SystemInfo.deviceType){
			case DeviceType.Desktop:
			this.normalProxies.Add(new MouseProxy(this));
			break;

			case DeviceType.Handheld:
			this.normalProxies.Add(new global::InputProxy(this));
			break;
		}

		this.fakeInputProxy = new FakeInputProxy(this);
		this.fakeProxies.Add(this.fakeInputProxy);
	}


	private bool running;

	private List<TouchReceiver> receivers;

	private bool releaseUpdate = false;

	public void AddReceiver(TouchReceiver receiver) {
		if(this.receivers == null) {
			this.receivers = new List<TouchReceiver>();
		}

		if(!this.receivers.Contains(receiver)) {
			this.receivers.Add(receiver);
		}

		// Sorting on every add keeps Tick and OnInput iterating from highest Priority down.
		this.SortReceivers();
	}

	public void RemoveReceiver(TouchReceiver receiver) {
		if(this.receivers != null && this.receivers.Contains(receiver)) {
			this.receivers.Remove(receiver);
		}
	}

	public void SortReceivers() {
		if(this.receivers != null) {
			receivers.Sort((a, b) => {
				// Higher Priority sorts first: for priorities 5 and 2, b minus a is -3, clamped to
				// -1, so 5 goes before 2.
				return Mathf.Clamp(b.Priority - a.Priority, -1, 1);
			});
		}
	}

	public override void Tick() {
		// Normal input is skipped while the EventSystem is mid-selection or a release pass is
		// pending.
		if(this.running && !this.ButtonTookTheTouch() && !this.releaseUpdate) {
			foreach(TouchReceiver receiver in receivers) {
				receiver.Tick();
			}

			// Cleared before the proxies run because SubmitTouch only appends.
			this.activeTouches.Clear();

			bool needsTouchInput = false;

			foreach(InputProxy proxy in this.proxies) {
				if(proxy.Update()){
					needsTouchInput = true;
				}
			}

			if(needsTouchInput) {
				foreach(TouchReceiver receiver in receivers) {
					receiver.OnInput(this.activeTouches);
				}
			}
		} else if(this.releaseUpdate) {
			// Release pass: receivers get an empty list once, then proxies update with new touches
			// disallowed. This also runs while not running, which is how Deactivate flushes
			// receivers.
			this.releaseUpdate = false;
			this.activeTouches.Clear();
			foreach(TouchReceiver receiver in receivers) {
				receiver.OnInput(this.activeTouches);
			}
			
			foreach(InputProxy proxy in this.proxies) {
				proxy.Update(false);
			}
		}
	}

	public void SubmitTouch(TiTouch touch) {
		// Touches arriving while deactivated are dropped with a warning.
		if(this.IsRunning()) {
			this.activeTouches.Add(touch);
		} else {
			Debug.LogWarning("Touches should not be submitted while touchsystem is deactivated");
		}
	}

	public void EnterFakeTouchMode(){
		this.master.StartCoroutine(this._EnterFakeTouchMode());
	}
	public void ExitFakeTouchMode(){
		this.master.StartCoroutine(this._ExitFakeTouchMode());
	}

	public IEnumerator _EnterFakeTouchMode() {
		this.Deactivate();
		// The one-frame wait lets Tick run the release pass on the old proxies before the list is
		// swapped.
		yield return null;
		this.proxies = this.fakeProxies;
		this.Reactivate();
	}

	public IEnumerator _ExitFakeTouchMode() {
		this.Deactivate();
		yield return null;
		this.proxies = this.normalProxies;
		this.Reactivate();
	}

	public void AddFakeTouch(FakeTouch fakeTouch) {
		fakeInputProxy.AddFakeTouch(fakeTouch);
	}

	/// <summary>
	/// Only touches in the Hold state count.
	/// </summary>
	public bool HasTouches() {
		foreach(TiTouch t in this.activeTouches) {
			if(t.State == TiTouchState.Hold) {
				return true;
			}
		}
		return false;
	}

	public TiTouch AnyTouch() {
		foreach(TiTouch t in this.activeTouches) {
			if(t.State == TiTouchState.Hold) {
				return t;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first touch that is unclaimed or already claimed by this receiver and that
	/// passes receiver.condition. useUsedTouches accepts touches claimed by others. Returns null if
	/// no touch matches.
	/// </summary>
	public static TiTouch FilterTouch(List<TiTouch> touches, TouchReceiver receiver, bool useUsedTouches = false) {
		foreach(TiTouch t in touches) {
			if(useUsedTouches || t.CurrentReceiver == receiver || t.CurrentReceiver == null) {
				if(receiver.condition == null || receiver.condition(t)){
					return t;
				}
			}
		}
		return null;
	}

	public static TiTouch FilterTouch(List<TiTouch> touches, TouchReceiver receiver, TiTouchState state, bool useUsedTouches = false) {
		foreach(TiTouch t in touches) {
			if(useUsedTouches || t.CurrentReceiver == receiver || t.CurrentReceiver == null) {
				if(t.State == state) {
					if(receiver.condition == null || receiver.condition(t)){
						return t;
					}
				}
			}
		}
		return null;
	}

	public static TiTouch FilterTouch(List<TiTouch> touches, TouchReceiver receiver, TiTouch ignoreTouch, TiTouchState state, bool useUsedTouches = false) {
		foreach(TiTouch t in touches) {
			if(t != ignoreTouch) {
				if(useUsedTouches || t.CurrentReceiver == receiver || t.CurrentReceiver == null) {
					if(t.State == state) {
						if(receiver.condition == null || receiver.condition(t)){
							return t;
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Claims every matching touch, so other receivers' FilterTouch calls skip them unless those
	/// calls pass useUsedTouches.
	/// </summary>
	public static void EatAdditionalTouches(List<TiTouch> touches, TouchReceiver receiver, TiTouchState state) {
		foreach(TiTouch t in touches) {
			if(t.CurrentReceiver == receiver || t.CurrentReceiver == null) {
				if(t.State == state) {
					if(receiver.condition == null || receiver.condition(t)){
						t.CurrentReceiver = receiver;
					}
				}
			}
		}
	}
	
	public bool IsRunning() {
		return this.running;
	}

	public void ReleaseAll() {
		foreach(TouchReceiver receiver in receivers) {
			receiver.ReleaseAll();
		}
		foreach(InputProxy proxy in this.proxies) {
			proxy.ReleaseAllTouches();
		}
		// Tells the next Tick to run the release pass.
		this.releaseUpdate = true;
		this.activeTouches.Clear();
	}

	public void ReleaseTouch(TiTouch touch) {
		foreach(InputProxy proxy in this.proxies) {
			proxy.ReleaseTouch(touch);
		}
	}

	public void Deactivate() {
		this.running = false;
		this.ReleaseAll();
	}

	public void Reactivate() {
		this.running = true;
	}

	public void OnApplicationPause(bool pause) {
		if(pause) {
			this.Deactivate();
		} else {
			this.Reactivate();
			// Releasing after Reactivate flushes any touches the proxies held across the pause.
			this.ReleaseAll();
		}
	}

	private bool ButtonTookTheTouch() {
		EventSystem eventSystem = EventSystem.current;
		if(eventSystem == null) {
			return false;
		}
		// alreadySelecting is treated as the UI having taken the touch this frame.
		if(!eventSystem.alreadySelecting) {
			return false;
		}
		return true;
	}
}
