using System.Collections.Generic;
using Cinemachine;

// The virtual cameras that follow the main character in a level (the children of LevelLifetimeScope's mainCharacterCamerasTransform).
public class MainCharacterCameras
{
    /// <summary>
    /// Null until assigned, because no list is created here.
    /// </summary>
    public List<CinemachineVirtualCamera> cameras;
}
