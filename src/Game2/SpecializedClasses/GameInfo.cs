using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ExtensionMethods;
using Game.Rooms;
using Localization;
using Randomness;

namespace UccuobJueCRamR7FGBS
{
    partial class ResourceCache
    {
        public List<List<BriroVia.DHObject>> GetLayoutRows()
        {
            List<List<BriroVia.DHObject>> result = new List<List<BriroVia.DHObject>>(5);

            List<BriroVia.DHObject> section = new List<BriroVia.DHObject>(5);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(36928)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37708)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37724)]);
            result.Add(section);
            if (GetFlag(ResourceStrings.DecryptResourceString(5138)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37740)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37756)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37772)]);
                result.Add(section);
            }


            section = new List<BriroVia.DHObject>(5);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(36944)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37788)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37804)]);
            result.Add(section);
            if (GetFlag(ResourceStrings.DecryptResourceString(5138)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37820)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37836)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37852)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37868)]);
                result.Add(section);
            }

            if (GetFlag(ResourceStrings.DecryptResourceString(5530)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37884)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37900)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37916)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37932)]);
                result.Add(section);
            }

            section = new List<BriroVia.DHObject>(5);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(36960)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37948)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37962)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37976)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(37990)]);
            result.Add(section);
            section = new List<BriroVia.DHObject>(5);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(36974)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38004)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38016)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38028)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38040)]);
            result.Add(section);
            if (GetFlag(ResourceStrings.DecryptResourceString(9518)))
            {
                section = new List<BriroVia.DHObject>(5);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38052)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38072)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38092)]);
                section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38112)]);
                result.Add(section);
            }

            section = new List<BriroVia.DHObject>(5);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38132)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38146)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38160)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(36986)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38174)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38188)]);
            result.Add(section);
            
            section = new List<BriroVia.DHObject>(6);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38202)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38224)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38244)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38266)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38286)]);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38308)]);
            result.Add(section);

            section = new List<BriroVia.DHObject>(1);
            section.Add(this.GetNamedObjects()[ResourceStrings.DecryptResourceString(38328)]);
            result.Add(section);
            return result;
        }

        public List<String> GetSectionTitles()
        {
            List<String> result = new List<string>() { ResourceStrings.DecryptResourceString(38340),
                                                       ResourceStrings.DecryptResourceString(38356),
                                                       ResourceStrings.DecryptResourceString(38372),
                                                       ResourceStrings.DecryptResourceString(38388),
                                                       ResourceStrings.DecryptResourceString(38402),
                                                       ResourceStrings.DecryptResourceString(38414),
                                                       ResourceStrings.DecryptResourceString(38430),
                                                       ResourceStrings.DecryptResourceString(38458)};
            if (GetFlag(ResourceStrings.DecryptResourceString(5138)))
            {
                result.Insert(1, ResourceStrings.DecryptResourceString(38356));
                result.Insert(3, ResourceStrings.DecryptResourceString(38372));
            }
            if (GetFlag(ResourceStrings.DecryptResourceString(5530)))
            {
                result.Insert(result.Count - 5, ResourceStrings.DecryptResourceString(38356));
            }
            if (GetFlag(ResourceStrings.DecryptResourceString(5530)))
            {
                result.Insert(result.Count - 3, ResourceStrings.DecryptResourceString(38356));
            }

            return result;
        }


        public Collections2.ObjectList FilterByType(string type)
        {
            Collections2.ObjectList tempList = new Collections2.ObjectList();
            
            if (this.assetLoader != null)
            {
                foreach (Room2 pagetodos in this.assetLoader)
                {
                    foreach (BriroVia.DHObject itemPerType in pagetodos.Objects)
                    {
                        if (itemPerType.IsType(type))
                        {
                            tempList.Add(itemPerType);
                        }
                    }
                }
            }
            return tempList;
        }

        public Collections2.ObjectList FindByName(string name)
        {
            Collections2.ObjectList tempList = new Collections2.ObjectList();

            if (this.assetLoader != null)
            {
                foreach (Room2 pagetodos in this.assetLoader)
                {
                    foreach (BriroVia.DHObject itemPerType in pagetodos.Objects)
                    {
                        if (itemPerType.Name.IsEqualToString(name))
                        {
                            tempList.Add(itemPerType);
                        }
                        foreach (BriroVia.DHObject heldItem in itemPerType.AllHeldObjects())
                        {
                            if (heldItem.Name.IsEqualToString(name))
                            {
                                tempList.Add(heldItem);
                            }
                        }
                    }
                }
            }
            return tempList;
        }

        public Room2 FindContainerByValue(int wordId, int characterId)
        {
            foreach (Room2 pagetodos in this.assetLoader)
            {
                if (pagetodos.GetProperties()[ResourceStrings.DecryptResourceString(5606)].IntValue() != wordId)
                    continue;
                if (pagetodos.GetProperties()[ResourceStrings.DecryptResourceString(5632)].IntValue() == characterId)
                    return pagetodos;
            }
            return null;
        }

        public Room2 FindContainerByCoords(int wordId, int characterId)
        {
            if (this.assetLoader != null)
            {
                foreach (Room2 pagetodos in this.assetLoader)
                {
                    if (pagetodos.GetIndex() != characterId)
                        continue;
                    if (pagetodos.GetLightLevel() == wordId)
                    {
                        return pagetodos;
                    }
                }
            }
            return null;
        }

        public static void SaveObjectsToPreferences(List<BriroVia.DHObject> objects)
        {
            ResourceCache gameInfo = GameInfo();
            gameInfo.configStore.RemoveAllObjects();
            foreach (BriroVia.DHObject holdObj in objects)
            {
                gameInfo.configStore.SetObjectForKey(holdObj.Uid, holdObj.PersonType);
            }
        }

        public static String GetDeviceInfo()
        {
            ResourceCache gameInfo = GameInfo();
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.Append(ResourceStrings.DecryptResourceString(38470) + Thread.CurrentThread.CurrentUICulture.ToString());
            foreach (string k in gameInfo.boolFlags.Keys)
            {
                if (gameInfo.boolFlags[k])
                {
                    sbuilder.Append(ResourceStrings.DecryptResourceString(38496) + k);
                }
            }
            Android.Content.PM.PackageInfo packageInfo = CurrentActivity.PackageManager.GetPackageInfo(CurrentActivity.PackageName, 0);
            sbuilder.Append(ResourceStrings.DecryptResourceString(38516) + packageInfo.VersionCode.ToString());
            if (Android.OS.Build.Manufacturer.IsEqualToString(ResourceStrings.DecryptResourceString(38538)))
            {
                sbuilder.Append(ResourceStrings.DecryptResourceString(38554) + Android.OS.Build.Model);
            }
            string info = sbuilder.ToString();
            AppUtilities.InitializeLogging(info);
            return info;
        }
    }
}
