/*
 * The title menu. Show(true) also starts the title music, the first of Game.MUSIC_NAMES.
 */
using Filament.Audio;

public class TitleMenuView : BaseView
{
  public bool Show(bool playMusic)
  {
    if(base.Show() == false)
    {
      return false;
    }

    if(playMusic)
    {
      SoundManager.PlayMusic(Game.instance.MUSIC_NAMES[0]);
    }
    return true;
  }
}
