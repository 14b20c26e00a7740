/*
 * Shared helpers for flows that remove or fetch a player's data: backing up, restoring and
 * discarding save files, resetting the global save and store balances, and locking input while
 * network work runs. backupSaves moves each supported game mode's save folder and global.bin into
 * a backup folder under the documents directory. restoreSavesBackup moves them back and then
 * deletes that folder, while removeSavesBackup only deletes it. blockUI and unblockUI switch the
 * overlay, the activity indicator and UI.IsInputBlocked on or off together.
 */
using CommonNetwork;
using System;
using System.IO;
using UnityEngine;

public abstract class AbstractDataRemovalManager
{
    protected const float ServerRequestTimeout = 15f;

    private const string backupFolderName = "__BACKUP__";

    /// <summary>
    /// Save folders are named after these enum values, and backup and restore walk this same list,
    /// so a mode listed here is moved in both directions.
    /// </summary>
    private static readonly CommonNetwork.GameModes[] SupportedGameModes = new CommonNetwork.GameModes[] { CommonNetwork.GameModes.STORY, CommonNetwork.GameModes.SURVIVAL, CommonNetwork.GameModes.ADVENTURE, CommonNetwork.GameModes.STORY2, CommonNetwork.GameModes.SURVIVAL2, CommonNetwork.GameModes.TUTORIAL };

    protected AbstractDataRemovalManager()
    {
    }

    protected static void backupSaves()
    {
        string documentsDirectory = NativePlugin.GetDocumentsDirectory();
        string str = documentsDirectory + "__BACKUP__";
        // Any earlier backup is deleted before the new one is made, so only one backup exists at a
        // time.
        Useful.RemoveFolder(str);
        Directory.CreateDirectory(str);
        for (int i = 0; i < AbstractDataRemovalManager.SupportedGameModes.Length; i++)
        {
            CommonNetwork.GameModes gameMode = AbstractDataRemovalManager.SupportedGameModes[i];
            Useful.MoveFolder(string.Concat(documentsDirectory, "/", gameMode), string.Concat(str, "/", gameMode));
        }
        // Global data is saved before global.bin is moved, so the backup holds the latest
        // in-memory state rather than an older file.
        GlobalPlayerData.S.SaveData();
        if (Useful.IsFileExists(documentsDirectory + "global.bin"))
        {
            File.Move(documentsDirectory + "global.bin", str + "/global.bin");
        }
    }

    protected static void removeSavesBackup()
    {
        Useful.RemoveFolder(NativePlugin.GetDocumentsDirectory() + "__BACKUP__");
    }

    protected static void resetGlobalSave(int newCrystalsCount)
    {
        GlobalPlayerData.S.ResetAndOverrideCrystals(newCrystalsCount);
    }

    protected static void resetSOOMLABalance()
    {
        for (int i = 0; i < GameLauncher.SoomlaGoods.Length; i++)
        {
            Soomla.Store.VirtualGoodsStorage.SetBalance(GameLauncher.SoomlaGoods[i], 0);
        }
    }

    protected static void restoreSavesBackup()
    {
        // Any exception ends the restore without a report. removeSavesBackup is reached only if
        // every move succeeds, so a failed restore leaves the backup folder and whatever is still
        // in it.
        try
        {
            string documentsDirectory = NativePlugin.GetDocumentsDirectory();
            string str = documentsDirectory + "__BACKUP__";
            if (Directory.Exists(str))
            {
                for (int i = 0; i < AbstractDataRemovalManager.SupportedGameModes.Length; i++)
                {
                    CommonNetwork.GameModes gameMode = AbstractDataRemovalManager.SupportedGameModes[i];
                    Useful.MoveFolder(string.Concat(str, "/", gameMode), string.Concat(documentsDirectory, "/", gameMode));
                }
                if (Useful.IsFileExists(str + "/global.bin"))
                {
                    // An existing global.bin is deleted first because File.Move throws when the
                    // destination file already exists.
                    if (Useful.IsFileExists(documentsDirectory + "global.bin"))
                    {
                        File.Delete(documentsDirectory + "global.bin");
                    }
                    File.Move(str + "/global.bin", documentsDirectory + "global.bin");
                    // Reload brings the in-memory global data in line with the file that was just
                    // put back.
                    GlobalPlayerData.S.Reload();
                }
                AbstractDataRemovalManager.removeSavesBackup();
            }
        }
        catch (Exception)
        {
        }
    }

    protected static void blockUI()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
        AsyncOperationShadow.AddToScene(true);
        Handheld.StartActivityIndicator();
        UI.IsInputBlocked = true;
    }

    protected static void unblockUI()
    {
        AsyncOperationShadow.Remove();
        Handheld.StopActivityIndicator();
        UI.IsInputBlocked = false;
    }
}
