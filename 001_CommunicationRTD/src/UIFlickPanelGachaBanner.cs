/*
 * A flick panel of gacha banners in which page indexes map onto a smaller ring of banner slots.
 * Textures arrive by priority through AddShowTexture into an array indexed by page. Each page
 * update fills the focused slot and its neighbouring slots, using the default texture wherever
 * none has arrived, and shows arrows only where another page can be flicked to.
 */
using UnityEngine;

public class UIFlickPanelGachaBanner : UIFlickPanelBase
{
	[SerializeField]
	private UIGachaBanner[] m_Banners;

	private Texture2D[] m_ShowBannerTextrue;

	[SerializeField]
	private GameObject m_ArrowRoot;

	[SerializeField]
	private UISprite m_ArrowLeft;

	[SerializeField]
	private UISprite m_ArrowRight;

	public Texture2D m_DefaultTexture;

	public Vector2 m_DefaultBannerSize;

	private void Start()
	{
		if (SystemUtility.is_iPhone5_Display())
		{
			// On this display the touch area's centre is moved to y = -336.
			Vector3 center = this.m_TouchArea.center;
			center.y = -336f;
			this.m_TouchArea.center = center;
		}
	}

	public void DefaultBannerSet()
	{
		for (int i = 0; i < this.m_Banners.Length; i++)
		{
			this.m_Banners[i].SetDefaultBannerInfo(this.m_DefaultTexture, this.m_DefaultBannerSize);
		}
	}

	public void SetDefaultTexture()
	{
		for (int i = 0; i < this.m_Banners.Length; i++)
		{
			this.m_Banners[i].SetDefaultTexture();
		}
	}

	public override void FocusPageUpdate()
	{
		if (this.m_PageMax <= 1)
		{
			if (this.m_ArrowRoot.activeSelf)
			{
				this.m_ArrowRoot.SetActive(false);
			}
		}
		else
		{
			if (!this.m_ArrowRoot.activeSelf)
			{
				this.m_ArrowRoot.SetActive(true);
			}
			if (this.m_PageIndex == 0)
			{
				if (this.m_ArrowLeft.enabled)
				{
					this.m_ArrowLeft.enabled = false;
				}
			}
			else if (!this.m_ArrowLeft.enabled)
			{
				this.m_ArrowLeft.enabled = true;
			}
			if (this.m_PageIndex == this.m_PageMax - 1)
			{
				if (this.m_ArrowRight.enabled)
				{
					this.m_ArrowRight.enabled = false;
				}
			}
			else if (!this.m_ArrowRight.enabled)
			{
				this.m_ArrowRight.enabled = true;
			}
		}
		// Before any texture has arrived, every banner keeps its default info.
		if (this.m_ShowBannerTextrue == null)
		{
			this.DefaultBannerSet();
			return;
		}
		if (this.m_ShowBannerTextrue[this.m_PageIndex] != null)
		{
			this.m_Banners[this.m_FocusPageID].SetBannerTexture(this.m_ShowBannerTextrue[this.m_PageIndex]);
		}
		else
		{
			this.m_Banners[this.m_FocusPageID].SetDefaultTexture();
		}
		if (this.m_PageIndex > 0)
		{
			// Slot IDs wrap around the m_Page.Length slots: with 3 slots, focus 0 has previous
			// slot 2 and focus 2 has next slot 0.
			int prevID = this.m_FocusPageID - 1;
			if (prevID < 0)
			{
				prevID = this.m_Page.Length - 1;
			}
			if (this.m_ShowBannerTextrue[this.m_PageIndex - 1] != null)
			{
				this.m_Banners[prevID].SetBannerTexture(this.m_ShowBannerTextrue[this.m_PageIndex - 1]);
			}
			else
			{
				this.m_Banners[prevID].SetDefaultTexture();
			}
		}
		if (this.m_PageIndex < this.m_PageMax - 1)
		{
			int nextID = this.m_FocusPageID + 1;
			nextID %= this.m_Page.Length;
			if (this.m_ShowBannerTextrue[this.m_PageIndex + 1] != null)
			{
				this.m_Banners[nextID].SetBannerTexture(this.m_ShowBannerTextrue[this.m_PageIndex + 1]);
			}
			else
			{
				this.m_Banners[nextID].SetDefaultTexture();
			}
		}
	}

	public void InitShowTexture()
	{
		this.DefaultBannerSet();
		this.SetDefaultTexture();
		// Resets every banner to its default and forgets received textures; the next
		// AddShowTexture allocates a fresh array.
		if (this.m_ShowBannerTextrue == null)
		{
			return;
		}
		for (int i = 0; i < this.m_ShowBannerTextrue.Length; i++)
		{
			this.m_ShowBannerTextrue[i] = null;
		}
		this.m_ShowBannerTextrue = null;
	}

	public void AddShowTexture(int priority, Texture2D tex)
	{
		// The array is sized from m_PageMax on first use, so m_PageMax must be set before the
		// first texture arrives; priorities outside 0 to m_PageMax-1 are ignored.
		if (this.m_ShowBannerTextrue == null)
		{
			this.m_ShowBannerTextrue = new Texture2D[this.m_PageMax];
		}
		if (priority < 0 || priority >= this.m_PageMax)
		{
			return;
		}
		this.m_ShowBannerTextrue[priority] = tex;
		this.FocusPageUpdate();
	}
}
