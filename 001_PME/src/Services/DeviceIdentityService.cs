/*
 * Derives a device id by hashing a machine identifier behind a fixed prefix. It prefers the
 * Windows MachineGuid registry value and falls back to the machine name and OS version string when
 * that value is missing, blank or unreadable.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace PME.Services;

public class DeviceIdentityService
{
    private const string MachineGuidRegistryPath =
        @"SOFTWARE\Microsoft\Cryptography";

    private const string MachineGuidValue = "MachineGuid";

    public string GetDeviceId()
    {
        var machineGuid = GetMachineGuid();

        var combined =
            "UPMX|" +
            machineGuid;

        // SHA-256 of the UTF-8 text gives 32 bytes, returned as 64 uppercase hex characters, so
        // the raw machine value is not returned.
        var hash = SHA256.HashData(
            Encoding.UTF8.GetBytes(combined));

        return Convert.ToHexString(hash);
    }

    private string GetMachineGuid()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(
                MachineGuidRegistryPath);

            var value = key?.GetValue(MachineGuidValue)?.ToString();

            if (!string.IsNullOrWhiteSpace(value))
            {
                return value.Trim();
            }
        }
        catch
        {
            // Fall through to secondary identity source.
        }

        return GetFallbackIdentity();
    }

    /// <summary>
    /// The fallback changes whenever the machine is renamed or the OS version string changes, and
    /// the device id changes with it.
    /// </summary>
    private string GetFallbackIdentity()
    {
        var candidates = new[]
        {
            Environment.MachineName,
            Environment.OSVersion.VersionString
        };

        return string.Join("|", candidates);
    }
}
