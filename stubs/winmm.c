/* Stand-in for the Windows sound device winmm.dll: PlaySound accepts every call and reports success without playing anything. */
int PlaySound(const void *sound, void *module, int flags)
{
    (void)sound;
    (void)module;
    (void)flags;
    return 1;
}
