/*
 * Sorts the running device into one of three capability tiers from its memory and processor count,
 * for callers to pick quality settings.
 */
using UnityEngine;

public class DeviceCapability
{
    public const int HIGH = 3;
    public const int MIDDLE = 2;
    public const int LOW = 1;

    public static int GetDeviceCapability()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Both Android tiers need at least 2048 MB system memory and 4 cores, so 3072 MB, 8
            // cores and 768 MB graphics memory gives MIDDLE; any non-Android platform gets HIGH.
            if (SystemInfo.graphicsMemorySize >= 1024 && SystemInfo.systemMemorySize >= 2048 && SystemInfo.processorCount >= 4)
            {
                return DeviceCapability.HIGH;
            }
            else if (SystemInfo.graphicsMemorySize >= 512 && SystemInfo.systemMemorySize >= 2048 && SystemInfo.processorCount >= 4)
            {
                return DeviceCapability.MIDDLE;
            }
            else
            {
                return DeviceCapability.LOW;
            }
        }
        else
        {
            return DeviceCapability.HIGH;
        }
    }
}
