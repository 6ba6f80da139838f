/*
 * A button showing a character's name and its "model_select" image, loaded from the folder named
 * by the character's CharacterImage. SetInfo also keeps the TCharacter on the button.
 */
using UnityEngine;

public class UIModelSelectButton : CommonButton
{
    public UITexture imgModel;
    public UILabel lblName;
    public TCharacter character;
    private string path = "model_select";

    public void SetInfo(TCharacter character)
    {
        this.character = character;
        lblName.text = character.Master.CharacterName;
        TextureManager.Instance.LoadCharacter(character.Master.CharacterImage + "/" + path, (Texture2D tex) =>
        {
            imgModel.mainTexture = tex;
        });
    }
}
