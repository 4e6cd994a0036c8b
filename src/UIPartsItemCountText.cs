/*
 * Shows how many of one item the player holds. It polls every frame and rewrites the text only
 * when the count has changed.
 */
using TMPro;
using UnityEngine;

public class UIPartsItemCountText : MonoBehaviour
{
	private const int INFINITE_COIN_ITEM_ID = 149;

	[Header("カウントするアイテムID")]
	[SerializeField]
	private int m_itemId = default;
	[Header("10円ゲーム用特殊処理")]
	[SerializeField]
	private bool m_isArcadeGame = false;

	private TextMeshProUGUI m_text;
	private int m_itemNum;

	private void OnEnable()
	{
		//10円ゲームなら、持っているかどうかの確認
		if (m_isArcadeGame && PlayerData.Instance.HaveItem(INFINITE_COIN_ITEM_ID))
		{
			// Fetched here as well, because this path returns before the shared lookup below.
			m_text = GetComponent<TextMeshProUGUI>();
			m_text.SetText("∞");
			// Disabling the component stops Update, so the infinity sign stays and the count is
			// never polled.
			this.enabled = false;
			return;
		}
		m_text = GetComponent<TextMeshProUGUI>();
		m_itemNum = PlayerData.Instance.GetItemNum(m_itemId);
		m_text.SetText("{0}", m_itemNum);
	}

	private void Update()
	{
		var itemNum = PlayerData.Instance.GetItemNum(m_itemId);
		if (m_itemNum != itemNum)
		{
			m_itemNum = itemNum;
			m_text.SetText("{0}", m_itemNum);
		}
	}
} //class UIPartsItemCountText : MonoBehaviour
