/*
 * Lists TableShopPackage rows using only behaviour inherited from UIListBase.
 */
using UnityEngine;

namespace UIPackage.LevelUp
{
    public class UIPackage_LevelUp_List : UIListBase<TableShopPackage.Data>
    {
        
    }
}
