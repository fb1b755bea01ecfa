/*
 * Applies the public tiling and offset vectors to a MeshRenderer material's main texture, and only
 * writes a value when it has changed since the last frame. Updates are skipped until a material is
 * obtained. SetupMaterial clones the renderer's shared material and assigns the copy.
 * SetupSharedMaterial edits the shared material in place. DestroyMaterial destroys only the clone
 * and then forgets whichever material was held.
 */
using System;
using UnityEngine;

public class AnimUV : MonoBehaviour
{
	[HideInInspector]
	public Vector2 m_Tiling;

	[HideInInspector]
	public Vector2 m_Offset;

	private Vector2 m_TilingPrev;

	private Vector2 m_OffsetPrev;

	private Material m_Material;

	private bool m_IsSharedMaterial;

	private bool m_IsFirst = true;

	private void Start()
	{
		this.m_TilingPrev = this.m_Tiling;
		this.m_OffsetPrev = this.m_Offset;
	}

	private void OnDestroy()
	{
		this.DestroyMaterial();
	}

	private void Update()
	{
		// On the first frame both values are pushed without comparing. If no material is set up
		// yet, they are still recorded as applied, so they are not sent again unless they change.
		if (this.m_IsFirst)
		{
			this.m_IsFirst = false;
			this.UpdateTiling(ref this.m_Tiling);
			this.UpdateOffset(ref this.m_Offset);
			this.m_TilingPrev = this.m_Tiling;
			this.m_OffsetPrev = this.m_Offset;
			return;
		}
		if (this.m_TilingPrev != this.m_Tiling)
		{
			this.UpdateTiling(ref this.m_Tiling);
			this.m_TilingPrev = this.m_Tiling;
		}
		if (this.m_OffsetPrev != this.m_Offset)
		{
			this.UpdateOffset(ref this.m_Offset);
			this.m_OffsetPrev = this.m_Offset;
		}
	}

	private void UpdateTiling(ref Vector2 tiling)
	{
		if (null == this.m_Material)
		{
			return;
		}
		this.m_Material.mainTextureScale = tiling;
	}

	private void UpdateOffset(ref Vector2 offset)
	{
		if (null == this.m_Material)
		{
			return;
		}
		this.m_Material.mainTextureOffset = offset;
	}

	public Material SetupMaterial()
	{
		// Repeated calls return the material already held, even one obtained through
		// SetupSharedMaterial.
		if (null == this.m_Material)
		{
			MeshRenderer meshRenderer = base.gameObject.GetComponent<MeshRenderer>();
			if (null != meshRenderer)
			{
				this.m_Material = new Material(meshRenderer.sharedMaterial);
				meshRenderer.material = this.m_Material;
				this.m_IsSharedMaterial = false;
			}
		}
		return this.m_Material;
	}

	public Material SetupSharedMaterial()
	{
		if (null == this.m_Material)
		{
			MeshRenderer meshRenderer = base.gameObject.GetComponent<MeshRenderer>();
			if (null != meshRenderer)
			{
				this.m_Material = meshRenderer.sharedMaterial;
				this.m_IsSharedMaterial = true;
			}
		}
		return this.m_Material;
	}

	public void DestroyMaterial()
	{
		if (null != this.m_Material)
		{
			if (!this.m_IsSharedMaterial)
			{
				UnityEngine.Object.Destroy(this.m_Material);
			}
			this.m_Material = null;
		}
	}
}
