using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the pointer into the messages the panels listen to. Each frame the button is held it
/// casts a ray from the camera through the pointer (RayHit, IsRayHit). When the button goes
/// down the object hit gets "OnButtonDown"; while it stays down every object being dragged
/// gets "OnButtonHoldDragging"; when it comes up they get "OnButtonUpDragging". A receiver
/// joins and leaves the drag list with AddDragObject and RemoveDragObject; each message carries
/// this manager.
/// </summary>
public class CursorManager : MonoBehaviour
{
	[SerializeField]
	private Camera m_Camera = null;

	[SerializeField]
	private LayerMask m_LayerMask = (LayerMask)(-1);

	[SerializeField]
	private float m_RayDistance = 100f;

	private RaycastHit m_RayHit;
	private bool m_IsRayHit;
	private bool m_WasPressed;

	private List<GameObject> m_DragObjects = new List<GameObject>( 4 );

	public RaycastHit RayHit
	{
		get { return m_RayHit; }
	}

	public bool IsRayHit
	{
		get { return m_IsRayHit; }
	}

	public void AddDragObject( GameObject obj )
	{
		if( obj != null && !m_DragObjects.Contains( obj ) )
		{
			m_DragObjects.Add( obj );
		}
	}

	public void RemoveDragObject( GameObject obj )
	{
		m_DragObjects.Remove( obj );
	}

	void Update()
	{
		bool pressed = Input.GetMouseButton( 0 );
		if( !pressed && !m_WasPressed )
		{
			return;
		}

		CastRay();

		if( pressed && !m_WasPressed )
		{
			if( m_IsRayHit && m_RayHit.collider != null )
			{
				m_RayHit.collider.gameObject.SendMessage( "OnButtonDown", this, SendMessageOptions.DontRequireReceiver );
			}
		}
		else if( pressed )
		{
			SendToDragObjects( "OnButtonHoldDragging" );
		}
		else
		{
			SendToDragObjects( "OnButtonUpDragging" );
		}
		m_WasPressed = pressed;
	}

	private void CastRay()
	{
		Camera cam = ( m_Camera != null ) ? m_Camera : Camera.main;
		if( cam == null )
		{
			m_IsRayHit = false;
			return;
		}
		Ray ray = cam.ScreenPointToRay( Input.mousePosition );
		m_IsRayHit = Physics.Raycast( ray, out m_RayHit, m_RayDistance, m_LayerMask );
	}

	private void SendToDragObjects( string message )
	{
		// Receivers leave the list while handling the message, so a copy is walked.
		GameObject[] targets = m_DragObjects.ToArray();
		for( int i = 0; i < targets.Length; i++ )
		{
			if( targets[i] != null )
			{
				targets[i].SendMessage( message, this, SendMessageOptions.DontRequireReceiver );
			}
		}
		m_DragObjects.RemoveAll( delegate( GameObject obj ) { return obj == null; } );
	}
}
