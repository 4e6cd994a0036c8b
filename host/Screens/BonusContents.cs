using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>Bonus rows: the hair's value (system variable) and the unlock of its value 2 (system switch, sold in the shop);
        /// the head's value (its hood, free, hides the hair).</summary>
        public const int HairVariable = 50, HairSwitch = 71, HeadVariable = 51;

        /// <summary>UIBonusContents as its prefab holds it: the head and hair rows and the enemy model they dress.</summary>
        static UIBonusContents BuildBonusContents(Transform parent)
        {
            var bonus = Screen<UIBonusContents>("UIBonusContents", parent);
            Prefab.Set(bonus, "m_enemyManager", BonusEnemy(Prefab.Object("Enemy", Prefab.Get<Transform>(bonus, "m_enemyParentTransform"))));
            var head = Row<UIPartsBonusContentsItem>(bonus, "Head", 0);
            Prefab.Set(head, "m_type", UIBonusContents.BonusContentsItemType.Head);
            Prefab.Set(head, "m_systemVariableId", HeadVariable);
            var hood = BonusValue(-1, "HEAD_HOOD");
            hood.m_disableItemTypes = new[] { UIBonusContents.BonusContentsItemType.HairColor };
            Prefab.Set(head, "m_itemDatas", new[] { BonusValue(-1, "HEAD_NONE"), hood });
            var row = Row<UIPartsBonusContentsItem>(bonus, "Hair", 1);
            Prefab.Set(row, "m_type", UIBonusContents.BonusContentsItemType.HairColor);
            Prefab.Set(row, "m_systemVariableId", HairVariable);
            Prefab.Set(row, "m_itemDatas", new[] { BonusValue(-1, "HAIR_BLACK"), BonusValue(70, "HAIR_RED"), BonusValue(HairSwitch, "HAIR_WHITE") });
            Prefab.Set(bonus, "m_items", new[] { head, row });   // in BonusContentsItemType's order (the screen opens on the first)
            Prefab.Set(bonus, "m_rotateSpeed", 90f);
            Prefab.Set(bonus, "m_enemyPosZoomIn", new Vector3(0f, 0f, -1f));
            Prefab.Set(bonus, "m_zoomSpeedMouse", 0.1f);
            Prefab.Set(bonus, "m_zoomSpeedJoystick", 0.02f);
            Prefab.Set(bonus, "m_zoomSmoothness", 10f);
            Prefab.Set(bonus, "m_cameraResetTime", 0.3f);
            return bonus;
        }

        /// <summary>An enemy model's parts that follow the bonus contents, as every enemy holds them: the hair of each colour
        /// (its children 0 to 2) and the hood (child 3), which hides the hair.</summary>
        public static EnemyBonusContentsManager BonusEnemy(GameObject enemy)
        {
            var manager = enemy.AddComponent<EnemyBonusContentsManager>();
            var hair = new EnemyBonusContentsManager.BonusContentsValueData[3];
            for (int i = 0; i < 3; i++)
                hair[i] = new EnemyBonusContentsManager.BonusContentsValueData { m_objects = new[] { Prefab.Object("hair" + i, enemy.transform) } };
            var head = new[]
            {
                new EnemyBonusContentsManager.BonusContentsValueData(),   // no head part
                new EnemyBonusContentsManager.BonusContentsValueData
                {
                    m_objects = new[] { Prefab.Object("hood", enemy.transform) }, m_disableItemTypes = new[] { UIBonusContents.BonusContentsItemType.HairColor },
                },
            };
            Prefab.Set(manager, "m_parts", new[]
            {
                new EnemyBonusContentsManager.BonusContentsPartsData { m_type = UIBonusContents.BonusContentsItemType.HairColor, m_systemVariableId = HairVariable, m_values = hair },
                new EnemyBonusContentsManager.BonusContentsPartsData { m_type = UIBonusContents.BonusContentsItemType.Head, m_systemVariableId = HeadVariable, m_values = head },
            });
            return manager;
        }

        static UIPartsBonusContentsItem.BonusContentsItemData BonusValue(int sw, string key) =>
            new UIPartsBonusContentsItem.BonusContentsItemData { m_systemSwitchId = sw, m_nameTextKey = key, m_disableItemTypes = new UIBonusContents.BonusContentsItemType[0] };
    }
}
