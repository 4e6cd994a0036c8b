using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>Bonus row: its value (system variable) and the unlock of its value 2 (system switch, sold in the shop).</summary>
        public const int HairVariable = 50, HairSwitch = 71;

        /// <summary>UIBonusContents as its prefab holds it: the hair row and the enemy model it dresses.</summary>
        static UIBonusContents BuildBonusContents(Transform parent)
        {
            var bonus = Screen<UIBonusContents>("UIBonusContents", parent);
            var enemy = Prefab.Object("Enemy", Prefab.Get<Transform>(bonus, "m_enemyParentTransform"));
            for (int i = 0; i < 3; i++) Prefab.Object("hair" + i, enemy.transform);
            Prefab.Set(bonus, "m_enemyManager", BonusEnemy(enemy));
            var row = Row<UIPartsBonusContentsItem>(bonus, "Hair", 0);
            Prefab.Set(row, "m_type", UIBonusContents.BonusContentsItemType.HairColor);
            Prefab.Set(row, "m_systemVariableId", HairVariable);
            Prefab.Set(row, "m_itemDatas", new[] { BonusValue(-1, "HAIR_BLACK"), BonusValue(70, "HAIR_RED"), BonusValue(HairSwitch, "HAIR_WHITE") });
            Prefab.Set(bonus, "m_items", new[] { row });
            Prefab.Set(bonus, "m_rotateSpeed", 90f);
            Prefab.Set(bonus, "m_enemyPosZoomIn", new Vector3(0f, 0f, -1f));
            Prefab.Set(bonus, "m_zoomSpeedMouse", 0.1f);
            Prefab.Set(bonus, "m_zoomSpeedJoystick", 0.02f);
            Prefab.Set(bonus, "m_zoomSmoothness", 10f);
            Prefab.Set(bonus, "m_cameraResetTime", 0.3f);
            return bonus;
        }

        /// <summary>An enemy model whose hair (its first three children) follows the bonus contents, as every enemy holds it.</summary>
        public static EnemyBonusContentsManager BonusEnemy(GameObject enemy)
        {
            var manager = enemy.AddComponent<EnemyBonusContentsManager>();
            var values = new EnemyBonusContentsManager.BonusContentsValueData[3];
            for (int i = 0; i < 3; i++)
                values[i] = new EnemyBonusContentsManager.BonusContentsValueData { m_objects = new[] { enemy.transform.GetChild(i).gameObject } };
            Prefab.Set(manager, "m_parts", new[] { new EnemyBonusContentsManager.BonusContentsPartsData { m_type = UIBonusContents.BonusContentsItemType.HairColor, m_systemVariableId = HairVariable, m_values = values } });
            return manager;
        }

        static UIPartsBonusContentsItem.BonusContentsItemData BonusValue(int sw, string key) =>
            new UIPartsBonusContentsItem.BonusContentsItemData { m_systemSwitchId = sw, m_nameTextKey = key, m_disableItemTypes = new UIBonusContents.BonusContentsItemType[0] };
    }
}
