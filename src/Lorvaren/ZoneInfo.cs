/*
 * Builds a zone balloon in the UI at Awake: it finds the balloon object by path, fills up to three
 * rows of coloured zone sprite plus name label for the current scenery, hides unused rows, then
 * sizes a back sprite around the used rows and lays the rows out inside it. The path and the
 * vertical offset of the back come from two virtual methods, so a subclass can reuse the same
 * layout for another balloon. m_rectW and m_rectH are set before Voffset is called, so an override
 * can base its offset on them.
 */
using UnityEngine;

namespace Lorvaren
{
public class ZoneInfo : MonoBehaviour 
{
	private GameObject 	m_balloon = null;

	private GameObject	m_back = null;
	private UISprite	m_backSprite = null;

	private GameObject[]	m_zoneObjs = null;
	private UISprite[]	m_zoneSprites = null;

	private GameObject[]	m_labelObjs = null;
	private UILabel[]		m_labels = null;

	private float[] m_zoneW = null;
	private float[] m_zoneH = null;
	private float[] m_labelW = null;
	private float[] m_labelH = null;

	protected float m_rectW = 0f;
	protected float m_rectH = 0f;	
    
    private Color m_colorCity = new Color32(110, 194, 220, 255);
    private Color m_colorDesert = new Color32(179, 131, 92, 255);
    private Color m_colorForest = new Color32( 47, 181,  47, 255);
    private Color m_colorMountain = new Color32(201, 147, 147, 255);

//-------------------------------------------------------------
	protected virtual string GetPath()
	{
		return "UI Root TrackEditor/RootContainer/ZoneBalloon";
	}

	protected virtual float Voffset()
	{
		return m_rectH * -0.5f;
	}


//-------------------------------------------------------------
	private void SetupZoneBalloon()
	{
		// Each row is picked by StaticObj.m_sceneryIndex; its first value is the number of zones
		// and the rest are eZoneRoad values, which also index the color array below, so they must
		// stay within its four entries.
		int[][] reference = new int[][]{
			new int[]{ 0 },										//(0) 加速ゾーン
			new int[]{ 1, (int)eZoneRoad.Desert },				//(1) 連続ダッシュ
			new int[]{ 1, (int)eZoneRoad.Forest },				//(2) くるくる飛ぶ
			new int[]{ 3, (int)eZoneRoad.Forest, (int)eZoneRoad.Mountain, (int)eZoneRoad.City },	//(3) コンボ切ちゃう
			new int[]{ 0 },										//(4) 変形道路
			new int[]{ 1, (int)eZoneRoad.Forest },				//(5) トンネル走行
			new int[]{ 0 }										//(6) トンネル封鎖
		};

		int[] zoneInfo = reference[StaticObj.m_sceneryIndex];
		
		Color[] color = new Color[]{
			m_colorCity, m_colorDesert, m_colorForest, m_colorMountain
		};
		

		// ゾーンバルーン
		m_balloon = GameObject.Find(GetPath());		
		if(m_balloon)
		{
			int count = zoneInfo[0];
			
			m_back = m_balloon.transform.FindChild("Back").gameObject;
			if(m_back)
			{
				m_backSprite = m_back.GetComponent("UISprite") as UISprite;
			}
			
			// 最大３つのゾーン情報を格納
			m_zoneObjs = new GameObject[3];
			m_zoneSprites = new UISprite[3];
			
			m_labelObjs = new GameObject[3];
			m_labels = new UILabel[3];
			m_zoneW = new float[3];
			m_zoneH = new float[3];
			m_labelW = new float[3];
			m_labelH = new float[3];
			
			float wMax = 0f;
			float totalH = 0f;
			
			float PaddingW1 = 15f;
			float PaddingW2 = 15f;

			float PaddingH1 = 15f;
			float PaddingH2 = 15f;
			
			float marginW = 5f;
			float marginH = 5f;

			for(int i=0; i<3; ++i)
			{
				m_zoneObjs[i] = m_balloon.transform.FindChild("Zone" + i.ToString()).gameObject;
				m_labelObjs[i] = m_balloon.transform.FindChild("Label" + i.ToString()).gameObject;
				
				// Rows at or past count are hidden, and their size entries keep the 0 they were
				// allocated with, which the layout loop relies on.
				if(i < count)
				{
					int zoneIndex = zoneInfo[i + 1];

					float w = 0f;
					float h = 0f;					
					
					// ゾーン描画
					if(m_zoneObjs[i])
					{
						m_zoneSprites[i] = m_zoneObjs[i].GetComponent("UISprite") as UISprite;						
						m_zoneSprites[i].color = color[zoneIndex];
						
						m_zoneW[i] = m_zoneSprites[i].localSize.x;
						m_zoneH[i] = m_zoneSprites[i].localSize.y;
						
						w += m_zoneW[i];
						h += m_zoneH[i];
					}
					
					// ゾーン名描画
					if(m_labelObjs[i])
					{
						m_labels[i] = m_labelObjs[i].GetComponent("UILabel") as UILabel;
						m_labels[i].color = new Color32(0, 0, 0, 255);
						m_labels[i].text = (zoneIndex == (int)eZoneRoad.City) ? StaticText.LAYOUT_ZONE_CITY :
									(zoneIndex == (int)eZoneRoad.Desert) ? StaticText.LAYOUT_ZONE_DESERT :
									(zoneIndex == (int)eZoneRoad.Forest) ? StaticText.LAYOUT_ZONE_FOREST :
									(zoneIndex == (int)eZoneRoad.Mountain) ? StaticText.LAYOUT_ZONE_MOUNTAIN :
									string.Empty;
						
						m_labelW[i] = m_labels[i].localSize.x;
						m_labelH[i] = m_labels[i].localSize.y;
						
						// A row's width is zone plus label, but its height is the zone's alone, so
						// label height never affects the back.
						w += m_labelW[i];
					}
					
					if(wMax < w)
						wMax = w;
						
					totalH += h;
				}
				else
				{
					if(m_zoneObjs[i])
					{
						m_zoneObjs[i].SetActive(false);
					}
					
					if(m_labelObjs[i])
					{
						m_labelObjs[i].SetActive(false);
					}
				}
			}
			
			// Backサイズ
			m_rectW = wMax + PaddingW1 + PaddingW2 + marginW * 3;
			// E.g. one zone 40×20 with a 60-wide label: width 100 + 30 + 15 = 145, height 20 + 30
			// + 5 × 2 = 60.
			m_rectH = totalH + PaddingH1 + PaddingH2 + marginH * (count + 1);

			float offsetY = Voffset();
			
			m_backSprite.SetRect(0, 0, m_rectW, m_rectH);
			m_back.transform.localPosition = new Vector3(0, offsetY, 0);


			// ゾーン、ゾーン名の描画位置
			float SY = (totalH + marginH * (count + 1)) * 0.5f - marginH - m_zoneH[0] * 0.5f + offsetY;

			for(int i=0; i<3; ++i)
			{
				float SX = PaddingW1 + marginW;
				
				if(m_zoneObjs[i])
				{
					m_zoneObjs[i].transform.localPosition = new Vector3(SX, SY, 0f);
					SX += m_zoneW[i] + marginW;				
				}

				if(m_labelObjs[i])
				{
					m_labelObjs[i].transform.localPosition = new Vector3(SX, SY, 0f);
				}

				// Hidden rows still pass through this loop, but with zero heights they only move
				// SY by the margin.
				SY -= m_zoneH[i] + marginH;
			}
		}
	}

//-------------------------------------------------------------
	private void Awake()
	{
		SetupZoneBalloon();
	}
}
}
