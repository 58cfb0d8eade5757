using System;

// PLACEHOLDER: being written.
public class EditInfoUI : Singleton<EditInfoUI>
{
    public void Setup(EditMusicBundle bundle) { throw new NotImplementedException(); }
    public void OnChangedEditorTitle() { throw new NotImplementedException(); }
}

public class EditMusicInfo : Singleton<EditMusicInfo>
{
    public void Show(bool isNew, EditMusicBundle bundle, Action<bool> onEnd) { throw new NotImplementedException(); }
}

public class EditDirectory : Singleton<EditDirectory>
{
    public enum TYPE { Save, Load }
    public enum EXTENTION { File, Folder }
    public void Open(string title, string button, string folder, string fileName, TYPE type, EXTENTION extention, bool isCheck, Action<string> onEnd) { throw new NotImplementedException(); }
    public void Open(string title, string button, string folder, TYPE type, EXTENTION extention, bool isCheck, Action<string> onEnd) { throw new NotImplementedException(); }
}

public class EditGenerator : Generator
{
    public static EditGenerator Instance { get; private set; }
    protected override void StartGenerator() { throw new NotImplementedException(); }
    public void UpdateGenerator() { throw new NotImplementedException(); }
}
