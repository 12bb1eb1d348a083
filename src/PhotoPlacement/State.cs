/*
 * Base class for the photo-placement states. It answers the IState transition queries with fixed
 * values: no transition phase, switch immediately, never blocking. It forwards Activate, Process
 * and Deactivate to overridable hooks after casting the context to StateContext. OnPlace
 * dispatches to _OnPlace. OnCancel is shared by all subclasses; it tears down the current
 * placement and asks the Processor to switch to Inactive.
 */
using UnityEngine;
using System;
using StateMachine;

namespace PhotoPlacement
{
	public abstract class State : IState
	{
		protected State ()
		{
		}

		public bool IsTransitioning () { return false; }

		public bool ShouldTransitionImmediately () {
			return true;
		}

		public bool IsBlocking () { return false; }

		public void ProcessTransition () { }

		public void Activate (IStateContext context)
		{
			// The as-cast yields null for a context of any other type, and the hook then receives
			// that null.
			_Activate (context as StateContext);
		}

		public void Process (IStateContext context)
		{
			_Process (context as StateContext);
		}

		public void Deactivate (IStateContext context)
		{
			_Deactivate (context as StateContext);
		}

		public void OnPlace (StateContext context)
		{
			_OnPlace (context);
		}

		public void OnCancel (StateContext context)
		{

			context.CompactAreaData = null;
			context.ImageFile = null;
			if (context.JellyMatrixMesh != null) {
				context.JellyMatrixMesh.Reset ();
				context.JellyMatrixMesh = null;
			}
			// The placement texture is destroyed before its reference is cleared, so it is not
			// left allocated; PlacementMesh must be set.
			MonoBehaviour.DestroyImmediate (context.PlacementMesh.material.mainTexture);
			context.PlacementMesh.material.mainTexture = null;
			context.PlacementMesh.enabled = false;
			context.PlacementFrame.SetActive (false);
			MonoBehaviour.DestroyImmediate (context.RenderedArea);
			context.RenderedArea = null;

			if (context.Objects != null) {

				for (int i = 0; i < context.Objects.Count; i++) {
					JObject jObject = context.Objects [i];
					jObject.UnloadView ();
				}

				context.Objects.Clear ();
			}

			context.JellyMatrix = null;
			context.ImageFile = null;
			context.LoadingVisualiser.Play ("hidden");
			context.LoadingVisualiser.transform.parent.Find ("PhotoToStampEffect").gameObject.SetActive (false);
			context.Processor.RequestStateSwitch<Inactive> (context);

			// Collects garbage and unloads unreferenced assets only after all the references above
			// are cleared, so the released image data can be freed.
			System.GC.Collect ();
			Resources.UnloadUnusedAssets ();
		}

		protected virtual void _Activate (StateContext context)
		{
		}

		protected virtual void _OnPlace (StateContext context)
		{
		}

		protected virtual void _Process (StateContext context)
		{
		}

		protected virtual void _Deactivate (StateContext context)
		{
		}
	}
}
