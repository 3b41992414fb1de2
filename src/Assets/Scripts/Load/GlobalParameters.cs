/*
 * Holds the game's tunable settings as one serializable object, with a constructor that fills in
 * every default: stage order tables, coin rewards, prompt thresholds, three store catalogues and
 * feature toggles. The class has no behaviour beyond that constructor, and all its settings are
 * public fields. The nested ExtraKnifeItem, RandomSpeedupItem and SpeedupItem types exist only as
 * element types for three of those fields. The constructor creates every list and array, so a
 * newly built instance holds no null collections.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GlobalParameters
{
    public float shotTimeLength;
    public int stageMaxNum;
    /// <summary>
    /// Jagged table: an outer list of separately built inner int lists, so the inner lists can
    /// differ in length. The constructor supplies nine inner lists of exactly 100 entries each.
    /// </summary>
    public List<List<int>> stageRandomList;
    public int videoRewardCoinObjCount;
    public List<int> BossShowInStageNumList;

    public List<int> SkipPromptWhenRetryCountReachList;

    /// <summary>
    /// The constructor leaves this list empty, so code that reads it must cope with zero entries
    /// unless a stored value replaces it.
    /// </summary>
    public List<int> interstitialShowLogic;

    /// <summary>
    /// Holds Unity rich-text markup, so it only renders as intended in a text component with rich
    /// text enabled.
    /// </summary>
    public string designInspirationStr;

    public int GiftShowFromStageNum;
    public int GiftBaseRewardCoins;
    
    /// <summary>
    /// Both this list and giftCoin hold six entries by default, so any index that is valid in one
    /// is also valid in the other.
    /// </summary>
    public List<int> GiftBaseGoalShotCountReach;
    public List<int> giftCoin;
    public int VideoRewardCoins;
    public int WormRewardCoins;
    public int ShareShowFromFailCount;
    public int ShareRewardCoins;
    public int FBRewardCoins;
    public int SkipBasePriceCoins;
    public List<int> IapCoinPackCoinsList;

    public List<int> NewKnifePromptWhenAppTimeMinutesReachList;

    public List<int> newKnifeReminderShowKnifeOrder;

    /// <summary>
    /// All three store catalogues use StoreView.FrameList as their element type. In each one the
    /// constructor puts a "Random" entry first, a price-0 entry second and "Null" entries last, so
    /// list positions carry meaning.
    /// </summary>
    public List<StoreView.FrameList> fruitItemList;
    public List<StoreView.FrameList> knifeItemList;
    public List<StoreView.FrameList> wallItemList;

    public int SurveyShowAfterStage;
    public int SurveyShowAfterAppTimeMinute;

    public List<int> TipShowStageNumList;
    public int TipRewardCoins;

    public int FruitRewardCoins;
    public float targetRotatingSpeed;
    public bool useFirstKnifeItemList;
    public bool pickCoinAddLife;
    public bool isAllowRandomGetSpeedItem;
    public bool randomShowGirlNefForShare;
    /// <summary>
    /// These three collections default to empty rather than null, so looping over them does nothing
    /// until they are filled.
    /// </summary>
    public List<ExtraKnifeItem> extraKnifeList;
    public RandomSpeedupItem randomSpeedupItem;
    public int[] shieldItemList;

    public bool canPlay;
    public float adDelayTime;

    /// <summary>
    /// Marked serializable so it can appear as an element of extraKnifeList. Its only data is an
    /// integer rate, which defaults to 0.
    /// </summary>
    [System.Serializable]
    public class ExtraKnifeItem
    {
        public int rate;
    }

    /// <summary>
    /// A wrapper that lets the array of SpeedupItem sit inside a single serializable field.
    /// </summary>
    [System.Serializable]
    public class RandomSpeedupItem
    {
        public SpeedupItem[] addMoneyEffect;
    }

    /// <summary>
    /// Element type of RandomSpeedupItem.addMoneyEffect. It carries one integer order, which
    /// defaults to 0.
    /// </summary>
    [System.Serializable]
    public class SpeedupItem
    {
        public int order;
    }

    /// <summary>
    /// Gives every field a default, so an instance is usable with no other input. Any member an
    /// initializer leaves out, such as isLight or tag on some store entries, keeps the C# default:
    /// false or null.
    /// </summary>
    public GlobalParameters()
    {
        shotTimeLength = 0.1f;
        stageMaxNum = 1100;

        // The nine Add calls below fix which table sits at which index, from 0 to 8. Reordering or
        // removing one shifts the index of every table after it.
        stageRandomList = new List<List<int>>();
        // Table 0 has 100 values laid out as 20 rows of five. The row layout is only formatting,
        // since each table is one flat list.
        stageRandomList.Add(new List<int>
        {
            39, 75, 59, 7, 6,
            93, 72, 55, 11, 15,
            79, 45, 26, 41, 56,
            98, 28, 42, 52, 67,
            90, 89, 58, 48, 34,
            84, 36, 9, 22, 82,
            59, 85, 13, 97, 83,
            32, 95, 88, 62, 94,
            64, 40, 71, 60, 24,
            16, 87, 50, 91, 8,
            31, 68, 65, 38, 29,
            96, 54, 35, 37, 23,
            10, 99, 66, 63, 69,
            86, 37, 73, 74, 70,
            27, 92, 47, 19, 20,
            46, 18, 81, 33, 80,
            76, 65, 21, 61, 17,
            49, 53, 5, 25, 78,
            58, 77, 30, 12, 51,
            43, 44, 57, 61, 14
        });
        // Table 1 is the only sequential table: 101 through 200 in steps of one, 100 values. Every
        // other table holds only two-digit values, so these never coincide with theirs.
        stageRandomList.Add(new List<int>
        {
            101, 102, 103, 104, 105, 106, 107, 108, 109, 110,
            111, 112, 113, 114, 115, 116, 117, 118, 119, 120,
            121, 122, 123, 124, 125, 126, 127, 128, 129, 130,
            131, 132, 133, 134, 135, 136, 137, 138, 139, 140,
            141, 142, 143, 144, 145, 146, 147, 148, 149, 150,
            151, 152, 153, 154, 155, 156, 157, 158, 159, 160,
            161, 162, 163, 164, 165, 166, 167, 168, 169, 170,
            171, 172, 173, 174, 175, 176, 177, 178, 179, 180,
            181, 182, 183, 184, 185, 186, 187, 188, 189, 190,
            191, 192, 193, 194, 195, 196, 197, 198, 199, 200
        });
        // Table 2 has 100 values in 20 rows of five, in an order different from table 0.
        stageRandomList.Add(new List<int>
        {
            61, 50, 37, 59, 83,
            85, 76, 66, 92, 57,
            65, 79, 82, 90, 14,
            61, 81, 6, 65, 77,
            88, 20, 71, 39, 18,
            70, 33, 63, 62, 98,
            37, 84, 42, 26, 48,
            35, 69, 91, 16, 45,
            78, 95, 22, 89, 80,
            97, 7, 73, 53, 29,
            30, 55, 46, 68, 9,
            32, 56, 24, 49, 40,
            96, 93, 28, 17, 31,
            23, 41, 54, 86, 74,
            64, 8, 59, 58, 5,
            99, 87, 38, 47, 52,
            15, 12, 44, 13, 21,
            10, 58, 27, 43, 94,
            34, 25, 72, 60, 75,
            36, 19, 11, 51, 67
        });
        // Tables 3 to 7 use rows of six, seven, eight, seven and eight values. Each ends with a
        // short final row: 16×6+4, 14×7+2, 12×8+4, 14×7+2, 12×8+4. Every one still totals 100.
        stageRandomList.Add(new List<int>
        {
            96, 71, 59, 13, 35, 77,
            37, 16, 76, 65, 79, 61,
            29, 18, 19, 58, 47, 27,
            60, 40, 8, 12, 26, 58,
            54, 32, 23, 68, 63, 14,
            62, 75, 97, 51, 83, 28,
            73, 89, 65, 9, 5, 85,
            52, 17, 31, 61, 64, 69,
            41, 95, 94, 15, 36, 25,
            90, 56, 55, 86, 91, 74,
            78, 43, 82, 7, 84, 21,
            50, 10, 20, 37, 92, 93,
            87, 49, 72, 59, 99, 46,
            6, 67, 66, 42, 48, 80,
            81, 57, 11, 44, 22, 34,
            53, 24, 39, 30, 38, 33,
            88, 70, 98, 45
        });
        stageRandomList.Add(new List<int>
        {
            74, 68, 34, 21, 25, 70, 59,
            53, 69, 56, 62, 65, 20, 58,
            14, 52, 32, 45, 94, 90, 63,
            48, 77, 79, 23, 22, 37, 26,
            47, 73, 51, 93, 33, 27, 64,
            55, 31, 97, 99, 28, 6, 36,
            8, 57, 86, 81, 87, 54, 96,
            44, 16, 29, 35, 9, 12, 84,
            13, 15, 43, 18, 83, 40, 95,
            60, 41, 85, 10, 89, 65, 98,
            80, 11, 67, 5, 24, 61, 38,
            66, 78, 7, 46, 39, 49, 58,
            72, 30, 17, 82, 19, 88, 61,
            75, 76, 50, 92, 42, 91, 59,
            71, 37
        });
        stageRandomList.Add(new List<int>
        {
            17, 68, 69, 23, 99, 42, 91, 86,
            39, 43, 45, 40, 66, 90, 81, 64,
            52, 88, 37, 61, 54, 21, 57, 31,
            80, 96, 24, 65, 93, 25, 15, 35,
            55, 47, 13, 48, 87, 85, 38, 44,
            63, 82, 18, 33, 10, 26, 34, 89,
            62, 59, 28, 65, 75, 58, 79, 58,
            60, 59, 51, 5, 20, 53, 9, 74,
            27, 22, 49, 16, 78, 12, 76, 8,
            70, 7, 50, 19, 56, 83, 94, 72,
            29, 11, 30, 97, 95, 41, 6, 71,
            73, 37, 32, 84, 92, 67, 14, 46,
            98, 36, 61, 77
        });
        stageRandomList.Add(new List<int>
        {
            88, 39, 89, 51, 7, 29, 12,
            36, 40, 56, 60, 71, 67, 93,
            27, 13, 46, 68, 30, 5, 74,
            77, 81, 53, 16, 20, 97, 24,
            96, 8, 22, 10, 95, 99, 91,
            83, 85, 84, 17, 54, 26, 61,
            65, 44, 41, 57, 58, 23, 65,
            18, 55, 15, 47, 98, 37, 33,
            31, 11, 82, 19, 34, 69, 61,
            28, 70, 62, 37, 32, 9, 38,
            48, 59, 79, 86, 35, 90, 21,
            66, 43, 25, 75, 45, 6, 52,
            87, 63, 73, 14, 64, 78, 50,
            59, 76, 80, 49, 42, 94, 92,
            72, 58
        });
        stageRandomList.Add(new List<int>
        {
            86, 10, 28, 92, 62, 9, 57, 65,
            58, 46, 5, 79, 12, 69, 6, 70,
            88, 78, 34, 17, 87, 29, 55, 54,
            82, 23, 91, 67, 15, 72, 48, 75,
            77, 64, 52, 89, 95, 26, 37, 21,
            13, 50, 73, 83, 38, 59, 44, 76,
            93, 84, 45, 97, 61, 59, 63, 58,
            24, 35, 53, 30, 16, 49, 41, 14,
            40, 42, 65, 36, 68, 19, 80, 22,
            47, 74, 85, 8, 33, 11, 27, 51,
            99, 32, 56, 39, 61, 66, 18, 94,
            90, 71, 20, 7, 31, 98, 96, 25,
            81, 60, 43, 37
        });
        // Table 8 copies table 0 value for value, so indices 0 and 8 yield the same sequence.
        stageRandomList.Add(new List<int>
        {
            39, 75, 59, 7, 6,
            93, 72, 55, 11, 15,
            79, 45, 26, 41, 56,
            98, 28, 42, 52, 67,
            90, 89, 58, 48, 34,
            84, 36, 9, 22, 82,
            59, 85, 13, 97, 83,
            32, 95, 88, 62, 94,
            64, 40, 71, 60, 24,
            16, 87, 50, 91, 8,
            31, 68, 65, 38, 29,
            96, 54, 35, 37, 23,
            10, 99, 66, 63, 69,
            86, 37, 73, 74, 70,
            27, 92, 47, 19, 20,
            46, 18, 81, 33, 80,
            76, 65, 21, 61, 17,
            49, 53, 5, 25, 78,
            58, 77, 30, 12, 51,
            43, 44, 57, 61, 14
        });
        videoRewardCoinObjCount = 10;
        
        // Ten values in ascending order, from 9 to 100.
        BossShowInStageNumList = new List<int>
        {
            9, 14, 20, 30, 37, 44, 50, 60, 85, 100
        };

        // Three ascending thresholds. The largest is 50, five times the first.
        SkipPromptWhenRetryCountReachList = new List<int>
        {
            10, 25, 50
        };

        // Empty by default. It is the only integer list the constructor leaves without entries.
        interstitialShowLogic = new List<int>();

        // The header is drawn at size 80 in bold, followed by four line breaks. The remaining
        // sentences are separated by blank lines.
        designInspirationStr = "<size=80><b>Design Inspiration</b></size>\n\n\n\n" + 
                               "Our inspiration of this game comes from darts throwing.\n\n" +
                               "We love the thrill of packing as many daggers into a circle as possible and " + 
                               "we thought of how to make fruit appears circular.\n\n" +
                               "We truly hope you enjoy this game :)";

        GiftShowFromStageNum = 24;
        GiftBaseRewardCoins = 10;
        
        // Goals rise by 25, from 25 up to 150. The giftCoin values below rise by 2, from 5 up to
        // 15. For example, index 3 pairs 100 with 11.
        GiftBaseGoalShotCountReach = new List<int>
        {
            25,
            50,
            75,
            100,
            125,
            150
        };

        giftCoin = new List<int>
        {
            5,
            7,
            9,
            11,
            13,
            15
        };
        
        // Flat coin amounts for single rewards. Share and FB pay 40, while video and worm pay 25.
        VideoRewardCoins = 25;
        WormRewardCoins = 25;
        ShareShowFromFailCount = 10;
        ShareRewardCoins = 40;
        FBRewardCoins = 40;
        SkipBasePriceCoins = 20;

        // Three pack sizes in ascending order. The largest, 2000, is five times the smallest.
        IapCoinPackCoinsList = new List<int>
        {
            400,
            1000,
            2000
        };

        // The minute marks are evenly spaced, 8 apart. newKnifeReminderShowKnifeOrder below also
        // has three entries, so the two lists share valid indices.
        NewKnifePromptWhenAppTimeMinutesReachList = new List<int>
        {
            8,
            16,
            24
        };

        // Unlike the other small lists, these three values are not in ascending order.
        newKnifeReminderShowKnifeOrder = new List<int>()
        {
            30, 6, 18
        };

        // 18 entries in all: "Random" at 9999, "Watermellon" free, ten at 15, three at 30, then
        // three "Null" placeholders at 9999. The tags "1", "2", "3" and "hot" each appear exactly
        // once.
        fruitItemList = new List<StoreView.FrameList>
        {
            new StoreView.FrameList()
            {
                sku = "Random",
                price = 9999
            },
            new StoreView.FrameList()
            {
                sku = "Watermellon",
                price = 0
            },
            new StoreView.FrameList()
            {
                sku = "Kiwi",
                price = 15,
                tag = "2"
            },
            new StoreView.FrameList()
            {
                sku = "Orange",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Apple",
                price = 15,
                tag = "hot"
            },
            new StoreView.FrameList()
            {
                sku = "Mangosteen",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Coconut",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Lemon",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Dragon Fruit",
                price = 15,
                tag = "3"
            },
            new StoreView.FrameList()
            {
                sku = "Grape Fruit",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Cantaloupe",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Tomato",
                price = 15,
                tag = "1"
            },
            new StoreView.FrameList()
            {
                sku = "Granny Smith",
                price = 30
            },
            new StoreView.FrameList()
            {
                sku = "Avocado",
                price = 30
            },
            new StoreView.FrameList()
            {
                sku = "Pineapple",
                price = 30
            },
            new StoreView.FrameList()
            {
                sku = "Null", price = 9999
            },new StoreView.FrameList()
            {
                sku = "Null", price = 9999
            },new StoreView.FrameList()
            {
                sku = "Null", price = 9999
            },
        };

        // 33 entries in all: "Random" at 9999, "Gold Knife" free, twenty-six at 15, three at 30,
        // then two "Null" placeholders priced 99. As in the fruit list, the tags "1", "2", "3" and
        // "hot" each appear once.
        knifeItemList = new List<StoreView.FrameList>
        {
            new StoreView.FrameList()
            {
                sku = "Random",
                price = 9999
            },
            new StoreView.FrameList()
            {
                sku = "Gold Knife",
                price = 0
            },
            new StoreView.FrameList()
            {
                sku = "Blue Knife",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Red Knife",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Iron Ninja",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Bloody Ninja",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Dark Ninja",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Juniper Duke",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Navy Duke",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Velvet Duke",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Black Lady",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Bronze Lady",
                price = 15
            },new StoreView.FrameList()
            {
                sku = "Pink Lady",
                price = 15
            },new StoreView.FrameList()
            {
                sku = "Yellow Cutter",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Blue Cutter",
                price = 15,
                tag = "2"
            },
            new StoreView.FrameList()
            {
                sku = "Red Cutter",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Grassy Scissors",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Ruby Scissors",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Turquoise Scissors",
                price = 15,
                tag = "3"
            },
            new StoreView.FrameList()
            {
                sku = "Silver Chef",
                price = 15,
                tag = "hot"
            },
            new StoreView.FrameList()
            {
                sku = "Golden Chef",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Sapphire Chef",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Blue Butterfly",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Purple Butterfly",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Red Butterfly",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Stone Knife",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Ivory Knife",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Bone Knife",
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Green Pirate",
                price = 30
            },
            new StoreView.FrameList()
            {
                sku = "Red Pirate",
                price = 30
            },
            new StoreView.FrameList()
            {
                sku = "Pirate King",
                price = 30,
                tag = "1"
            },
            new StoreView.FrameList()
            {
                sku = "Null", price = 99
            },new StoreView.FrameList()
            {
                sku = "Null", price = 99
            },
        };

        // 18 entries in all: "Random" at 9999, "Solid Color" free, eleven at 15, three at 30, then
        // two "Null" placeholders at 9999. The tags "1", "2", "3" and "hot" each appear once.
        wallItemList = new List<StoreView.FrameList>
        {
            new StoreView.FrameList()
            {
                // Only this catalogue sets isLight, and six entries set it to true. "Random" and
                // the "Null" entries omit it, so they keep false.
                sku = "Random",
                price = 9999
            },
            new StoreView.FrameList()
            {
                sku = "Solid Color",
                isLight = false,
                price = 0
            },
            new StoreView.FrameList()
            {
                sku = "Cabin",
                isLight = true,
                price = 15,
                tag = "2",
            },
            new StoreView.FrameList()
            {
                sku = "Pink Plaid",
                isLight = true,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Blue Plaid",
                isLight = false,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Grassland",
                isLight = false,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Kraft Paper",
                isLight = false,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Marble",
                isLight = true,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Gray Wool",
                isLight = false,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Cartesian Paper",
                isLight = true,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Blue Dots",
                isLight = false,
                price = 15,
                tag = "hot"
            },
            new StoreView.FrameList()
            {
                sku = "Yellow Dots",
                isLight = false,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Red Triangle",
                isLight = false,
                price = 15
            },
            new StoreView.FrameList()
            {
                sku = "Green Triangle",
                isLight = false,
                price = 30
            },
            new StoreView.FrameList()
            {
                sku = "Newspaper",
                isLight = true,
                price = 30,
                tag = "1"
            },
            new StoreView.FrameList()
            {
                sku = "Wrinkled Paper",
                isLight = true,
                price = 30,
                tag = "3"
            },
            new StoreView.FrameList()
            {
                sku = "Null", price = 9999
            },new StoreView.FrameList()
            {
                sku = "Null", price = 9999
            }
        };

        // level tips
        TipShowStageNumList = new List<int>
        {
            0
        };

        // TipShowStageNumList above holds a single entry, 0, rather than being empty, so any check
        // against it has one value to match.
        TipRewardCoins = 10;

        FruitRewardCoins = 25;
        targetRotatingSpeed = 360f;
        // All four toggles start false, so each of these features is off unless a stored value
        // turns it on.
        useFirstKnifeItemList = false;
        pickCoinAddLife = false;
        isAllowRandomGetSpeedItem = false;
        randomShowGirlNefForShare = false;
        extraKnifeList = new List<ExtraKnifeItem>();
        // An empty array rather than null, so addMoneyEffect.Length reads 0 and a loop over it
        // does nothing.
        randomSpeedupItem = new RandomSpeedupItem()
        {
            addMoneyEffect = new SpeedupItem[0]
        };
        shieldItemList = new int[0];

        // canPlay starts true and adDelayTime starts at 30.
        canPlay = true;
        adDelayTime = 30f;
    }
}
