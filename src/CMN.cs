// ひよこの共通定義
public static class CMN
{
	// ひよこの状態(PlayerData.m_variables_int[6])
	public enum CHICK_VAR
	{
		/// <summary>
		/// Explicit values let a chick state be stored and compared as an int.
		/// </summary>
		EGG_USE = 0,
		CHICK_UNUSE = 1,
		CHICK_USE = 2,
		CHILD_ON_ENEMY = 3,
	}

	// 目標の方向
	public enum TARGET_DIR
	{
		LEFT = 0,
		RIGHT = 1,
	}
}
