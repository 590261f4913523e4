// Jobs of the world: talk to NPCs, quests, travel between maps, waypoints, dungeons, puzzles, lexicon, day/night.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    static Player InHub()
    {
        Play.Boot();
        Play.CreateCharacter("Tester");
        return Play.EnterWorld(0);
    }

    /// <summary>One key press: down for a frame, then up.</summary>
    static void Press(KeyCode _key)
    {
        StandIn.SetKey(_key, true);
        StandIn.Frame();
        StandIn.SetKey(_key, false);
        StandIn.Frame();
    }

    static T InScene<T>(Player _player) where T : Component =>
        Object.FindObjectsOfType<T>().First(c => c.gameObject.scene == _player.gameObject.scene);

    /// <summary>Walks up to the merchant and presses interact until the dialog opens.</summary>
    static DialogManager TalkToMerchant(Player _player)
    {
        DialogTrigger _merchant = InScene<DialogTrigger>(_player);
        _player.transform.position = _merchant.transform.position + new Vector3(-1.5f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => DialogManager._current._isDialogEnabled, 200, "the dialog to open");
        StandIn.SetKey(InputControlManager.current._interact, false);
        return DialogManager._current;
    }

    static Text DialogText(DialogManager _dialog) => Play.Field<Text>(_dialog, "_dialogTextField");
    static List<Button> DialogButtons(DialogManager _dialog) => Play.Field<List<Button>>(_dialog, "_selectionButtons");

    [Fact]
    public void TalkToMerchant_TypesDialog_ChoiceOpensShop()
    {
        Player _player = InHub();
        DialogManager _dialog = TalkToMerchant(_player);
        Play.Until(() => DialogText(_dialog).text == "Welcome to Sanctum, traveler! I trade in potions and fine blades.", 2000, "the first sentence typed");
        Assert.Equal("Merchant", Play.Field<Text>(_dialog, "_characterNameText").text);
        Press(InputControlManager.current._interact);
        Play.Until(() => DialogButtons(_dialog).Count == 3, 2000, "the choices");
        Assert.Equal("What can I do for you?", DialogText(_dialog).text);
        Assert.Contains("Merchant", _dialog._dialogIntroductionTags);
        DialogButtons(_dialog)[0].onClick.Invoke(); // "Let me see your wares."
        Play.Until(() => _dialog._currentDialogUIPrompt == DialogUIPrompt.SHOP, 2000, "the shop prompt");
        Assert.Equal("Merchant", ShopkeepManager._current._scriptShopkeep._shopName);
        Press(KeyCode.Escape);
        Assert.False(_dialog._isDialogEnabled);
        Assert.Null(ShopkeepManager._current._scriptShopkeep);
    }
}
