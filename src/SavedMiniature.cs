/*
 * Fixed record of one kept figure: its type and the creativity it gave when saved.
 */
using System;

[Serializable]
public class SavedMiniature
{
    public EMiniatureModelType MiniatureModelType { get; private set; }
    public int Creativity { get; private set; }

    public SavedMiniature(EMiniatureModelType miniatureModelType, int creativity)
    {
        MiniatureModelType = miniatureModelType;
        Creativity = creativity;
    }
}
