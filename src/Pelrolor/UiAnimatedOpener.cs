/*
 * Drives an Animator through Enter and Exit triggers to open and close a UI element, tracking
 * Opening, IsOpen and Closing and raising an event as each transition starts and ends. Open and
 * Close only set triggers and flags, and Update polls the animator to finish each transition. The
 * animator is disabled while closed.
 */
using UnityEngine;

namespace Pelrolor
{
	public class UiAnimatedOpener : MonoBehaviour
	{
		private static string TriggerEnter = "Enter";
		private static string TriggerExit = "Exit";

		[Header(EditorAttentionHeaders.EditorFilledValues)]
		public Animator Animator;

		public AnimationEventHelpers AnimationEvents;

		public bool Opening { get; private set; }
		public bool IsOpen { get; private set; }
		public bool Closing { get; private set; }

		bool WaitingExitAnimation;

		public event EventWithSelf<UiAnimatedOpener> OnOpenStart, OnOpen, OnCloseStart, OnClose;

		void Start()
		{
			if(!IsOpen && !Opening)
			{
				Animator.enabled = false;
			}
		}
		
		// Update is called once per frame
		void Update()
		{
			UpdateOpenState();
		}

		void UpdateOpenState()
		{
			// Opening ends once the animator reports Enter finished.
			if(Opening)
			if(Animator.IsFinished("Enter"))
			{
				IsOpen = true;
				Opening = false;
				
				OnOpen?.Invoke(this);
			}

			if(Closing)
			{
				// Exit may not be playing on the frame Close runs, so first wait until it is; only
				// then does Exit no longer playing mean the close is done.
				if(WaitingExitAnimation)
				{
					if(Animator.IsPlaying("Exit"))
					{
						// Should be Playing as it just started playing from closing step
						
						WaitingExitAnimation = false;
					}
				}
				else
				{
					if(!Animator.IsPlaying("Exit"))
					{
						IsOpen = false;
						Closing = false;
					
						Animator.enabled = false;
						
						OnClose?.Invoke(this);
					}
				}
			}
		}

		public void Open()
		{
			if(!IsOpen && !Opening)
			{
				Animator.enabled = true;

				// Clearing the opposite trigger keeps a pending Exit from firing after Enter.
				Animator.ResetTrigger(TriggerExit);
				Animator.SetTrigger(TriggerEnter);

				Opening = true;

				OnOpenStart?.Invoke(this);
			}
		}

		public void Close()
		{
			if(IsOpen && !Closing)
			{
				Animator.ResetTrigger(TriggerEnter);
				Animator.SetTrigger(TriggerExit);

				Closing = true;
				WaitingExitAnimation = true;

				OnCloseStart?.Invoke(this);
			}
		}

		public void ButtonOpen()
		{
			Open();
		}

		public void ButtonClose()
		{
			Close();
		}
	}
}
