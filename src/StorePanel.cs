/*
 * Stores the player's lasting progress: experience, level and character color. The static
 * constructor reads this record from an XML file in the persistent data path, and each change of
 * experience writes it back. Account turns experience into levels through levelXpTable and offers
 * fixed stat tiers per level plus pack member tables. Changes of level and experience are
 * announced through events.
 */
using UnityEngine;
using System;

[Serializable]
public class AccountStorableData{
    public int experience;
    public int level = 1;
    public Account.CharColor charColor;
}

public static class Account {
    
    public const int notificationDelay = 86100;
    public const int MAX_LEVEL = 25;
    
    private static AccountStorableData storableData;

    public static event Action<int> OnLevelChanged;
    public static event Action<int> OnExpChanged;

    public static bool IsNewGame{
        get;
        set;
    }

    //****** stats ***********
    public static int[] packMemberAttackMin = new int[]{
        10,
        11,
        12,
        15
    };
    public static int[] packMemberAttackMax = new int[]{
        20,
        22,
        24,
        30
    };
    public static int[] packMemberCrit = new int[]{
        5,
        10,
        15,
        20
    };
    public static float[] packMemberSize = new float[]{
        0.6f,
        0.75f,
        1.2f,
        1.4f
    };
    /// <summary>
    /// Entry i is the experience needed to go from level i + 1 to level i + 2. Level 1 needs 10,
    /// level 2 needs 20.
    /// </summary>
    public static int[] levelXpTable = new int[]{
        10,
        20,
        30,
        40,
        50,
        70,
        85,
        100,
        115,
        130,
        145,
        165,
        185,
        205,
        225,
        245,
        260,
        275,
        290,
        305,
        320,
        335,
        350,
        365,
        380,
        395    
    };
    //********* stats ***************

    public static int Level {       
        get {    
            return storableData.level;
        }
        // Setting Level raises OnLevelChanged but does not save. Only the Experience setter or a
        // direct Save call writes the file.
        set{
            storableData.level = value;
            if(OnLevelChanged != null){
                OnLevelChanged(value);
            }
        }
    }

    public static int Experience{       
        get{     
            return storableData.experience;
        }
        set{

            // newVal is the change passed to OnExpChanged, measured before any level-up carry.
            int newVal = value - storableData.experience;

            storableData.experience = value;

            // Leftover experience carries over. At level 1 with 0 experience, setting 35 passes 10
            // (level 2 with 25 left), then 20 (level 3 with 5 left), and stops below 30. Each step
            // raises OnLevelChanged, and at MAX_LEVEL experience keeps growing.
            while (storableData.experience >= levelXpTable[Level - 1] && Level < MAX_LEVEL) {
                int extraExp = storableData.experience - levelXpTable[Level - 1];
                Level ++;
                storableData.experience = extraExp;
            }

            if(OnExpChanged != null){
                OnExpChanged(newVal);
            }

            Save();
        }
    }

    public static CharColor CharColorData{
        get{
            return storableData.charColor;
        }
        set{
            storableData.charColor = value;
        }
    }

	/// <summary>
	/// The static constructor runs Load before the first use of Account, so storableData is set
	/// before any property reads it.
	/// </summary>
	static Account(){
        Load();
	}

    public static void Save(){
        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AccountStorableData));
        // File.Create replaces any existing save completely.
        var file = System.IO.File.Create(Application.persistentDataPath + "/savegoat.ass");
        serializer.Serialize(file, storableData);
        file.Close();		
	}

	public static SystemLanguage Language{
		get{
			return Application.systemLanguage;
		}
	}

    private static void Load(){
        // IsNewGame becomes false only after a save file has been read successfully.
        IsNewGame = true;
        System.IO.FileStream file = null;
        try{
            if(System.IO.File.Exists(Application.persistentDataPath + "/savegoat.ass"))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(AccountStorableData));
                file = System.IO.File.Open(Application.persistentDataPath + "/savegoat.ass", System.IO.FileMode.Open);

                var settings = new System.Xml.XmlReaderSettings();
                // With a null XmlResolver, the reader does not fetch external entities or DTDs
                // referenced in the file.
                settings.XmlResolver = null;
                var reader = System.Xml.XmlReader.Create(file, settings);

                storableData = (AccountStorableData)serializer.Deserialize(reader);
                reader.Close();
                file.Close();
                IsNewGame = false;
                return;
            }
            else{
                // When no file exists, a default record is created and written: level 1, zero
                // experience and the Red color.
                CreateNew();
            }
        }catch(Exception){
            // An unreadable or corrupt file is closed, then replaced by a fresh record, which is
            // saved over it.
            if(file != null)
                file.Close();
            CreateNew();
        }
    }

    public static void CreateNew(){
        storableData = new AccountStorableData();
        Save();
    }

    public enum CharColor{
        Red, Black, White
    }

    /// <summary>
    /// The tiers are checked from the highest down, so the first match wins. For example, level 13
    /// or above gives MAX_LEVEL (25), 7 to 12 gives 15, and lower levels give 10.
    /// </summary>
    public static int CritsOnLvl{
        get{
            if (Level >= 13)
                return MAX_LEVEL;
            else if (Level >= 7)
                    return 15;
            else
                return 10;
        }
    }

    /// <summary>
    /// Level 10 fails the 15 check and matches 9, so it gets 1.5.
    /// </summary>
    public static float HPOnLvl{
        get{
            if (Level >= 15)
                return 2;
            else if (Level >= 9)
                    return 1.5f;
            else if (Level >= 3)
                return 1.25f;
            else
                return 1;
        }
    }

    public static float DamageOnLvl{
        get{
            if (Level >= 14)
                return 1.5f;
            else if (Level >= 8)
                    return 1.2f;
            else if (Level >= 2)
                return 1.1f;
            else
                return 1;    
        }
    }

    public static float SpeedOnLvl{
        get{
            if (Level >= 16)
                return 1.15f;
            else if (Level >= 10)
                    return 1.1f;
            else if (Level >= 4)
                return 1.05f;
            else
                return 1;
        }
    }

    /// <summary>
    /// For example, level 4 gives 0 members and 0 growth, while level 12 gives 2 members and a
    /// growth of 2.
    /// </summary>
    public static int PackMembersOnLvl{
        get{
            if (Level >= 11)
                return 2;
            else if (Level >= 5)
                    return 1;
            else
                return 0;
        }
    }

    public static int PackMembersGrowOnLvl{
        get{
            if (Level >= 20)
                return 3;
            else if (Level >= 12)
                return 2;
            else if (Level >= 6)
                return 1;
            else
                return 0;
        }
    }

}
