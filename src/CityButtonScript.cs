/*
 * Swaps a button quad between its unpressed and pressed texture regions by rewriting the mesh UVs,
 * and forwards clicks to a callback. InitButton captures both UV sets once from the mesh as it is.
 * The pressed set is the same four corners shifted 0.125 down in V. ChangeUVCoordsToPressed and
 * ChangeUVCoordsToUnPressed write one set back. OnMouseUp plays the press animation and sends the
 * callback parameter together with the orientation.
 */
using UnityEngine;

/// <summary>
/// Bundles both values into one object because SendMessage passes a single argument.
/// </summary>
public struct CityButtonMessage
{
	public string m_CallbackParameter;
	public AnimOrientation m_AnimOrientation;
}

public class CityButtonScript : ButtonScript
{
	public AnimOrientation m_AnimOrientation;

	bool m_Initialized = false;
	/// <summary>
	/// Index 0 holds vertex 2's UV, 1 holds vertex 3, 2 holds vertex 0 and 3 holds vertex 1; the
	/// Change methods write them back to those same vertices.
	/// </summary>
	private Vector2[] m_Pressed = new Vector2[4];	// pressed button UVs
	private Vector2[] m_Unpressed = new Vector2[4];	// unpressed button UVs

	public override void InitButton() {
		// Only the first call captures the UVs, so later calls cannot record an already swapped
		// set as the baseline.
		if( m_Initialized ) 
			return;

		MeshFilter button_mesh_filter = (MeshFilter)(transform.GetComponent(typeof(MeshFilter)) );
		Vector2[] uvmap = button_mesh_filter.mesh.uv;
		// The pressed image sits 0.125 lower in V; for example, a corner at y 0.75 maps to 0.625.
		m_Pressed[0].Set( uvmap[2].x, uvmap[2].y - 0.125f );
		m_Pressed[1].Set( uvmap[3].x, uvmap[3].y - 0.125f );
		m_Pressed[2].Set( uvmap[0].x, uvmap[0].y - 0.125f );
		m_Pressed[3].Set( uvmap[1].x, uvmap[1].y - 0.125f );

		// Copies the current UVs unchanged, so the mesh must show the unpressed image when
		// InitButton first runs.
		m_Unpressed[0].Set( uvmap[2].x, uvmap[2].y );
		m_Unpressed[1].Set( uvmap[3].x, uvmap[3].y );
		m_Unpressed[2].Set( uvmap[0].x, uvmap[0].y );
		m_Unpressed[3].Set( uvmap[1].x, uvmap[1].y );
		
		m_Initialized = true;
	}

	public override void OnMouseUp() {
		if( m_CallbackScript != null ) {
				if( m_ButtonAnimations != null && m_ButtonAnimations["Pressed"] != null ) {
				
				m_ButtonAnimations.Play( "Pressed" );
			}

			CityButtonMessage l_Message;
			l_Message.m_CallbackParameter = m_CallbackParameter;
			l_Message.m_AnimOrientation = m_AnimOrientation;
			m_CallbackScript.SendMessage( m_CallbackFunction, l_Message );
		}
	}

	internal void ChangeUVCoordsToPressed() {
		// Initialises lazily so the baseline is captured before the mesh is first modified.
		if( !m_Initialized )
			InitButton();

		MeshFilter button_mesh_filter = (MeshFilter)(transform.GetComponent(typeof(MeshFilter)) );
		Vector2[] uvmap = button_mesh_filter.mesh.uv;
		uvmap[2] = m_Pressed[0];
		uvmap[3] = m_Pressed[1];
		uvmap[0] = m_Pressed[2];
		uvmap[1] = m_Pressed[3];

		// Assigning the array back to mesh.uv is what updates the rendered mesh; editing the
		// fetched array alone does not.
		button_mesh_filter.mesh.uv = uvmap;
	} 
	
	internal void ChangeUVCoordsToUnPressed() {
		if( !m_Initialized ) 
			InitButton();

		MeshFilter button_mesh_filter = (MeshFilter)(transform.GetComponent(typeof(MeshFilter)) );
		Vector2[] uvmap = button_mesh_filter.mesh.uv;
		uvmap[2] = m_Unpressed[0];
		uvmap[3] = m_Unpressed[1];
		uvmap[0] = m_Unpressed[2];
		uvmap[1] = m_Unpressed[3];
		
		button_mesh_filter.mesh.uv = uvmap;
	}
}
