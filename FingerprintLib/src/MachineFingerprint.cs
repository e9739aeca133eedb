/*
 * Builds two text fingerprints and hashes them with SHA-256: one of the machine and one of the
 * current logon session. The machine string is built from environment values, single WMI values,
 * and lists of disks, logical drives, MAC addresses and video controllers. The session string is
 * built from the user SID, domain and user name, plus client details when Terminal Services
 * reports a remote client. Both strings are "Key=value;" pairs in a fixed order, with the caller's
 * username appended last when given. Each probe catches its own failures and gives an empty value
 * or a partial list, so an unavailable source changes the digest rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;

namespace FingerprintLib
{
    /// <summary>
    /// Holds no instance state; every public call queries all sources again, so two calls can give
    /// different digests if hardware, drives, display mode or session change between them.
    /// </summary>
    public class MachineFingerprint
    {
        /// <summary>
        /// Used as the session id so each WTS query targets the session of the calling process;
        /// IntPtr.Zero as the server handle asks the local server.
        /// </summary>
        private const int WTS_CURRENT_SESSION = -1;

        /// <summary>
        /// Members carry no explicit values, so declaration order gives the integers sent to
        /// WTSQuerySessionInformation: WTSClientName is 10, WTSClientAddress 14 and
        /// WTSClientProtocolType 16. Inserting or reordering members would request a different
        /// information class.
        /// </summary>
        enum WTS_INFO_CLASS
        {
            WTSInitialProgram,
            WTSApplicationName,
            WTSWorkingDirectory,
            WTSOEMId,
            WTSSessionId,
            WTSUserName,
            WTSWinStationName,
            WTSDomainName,
            WTSConnectState,
            WTSClientBuildNumber,
            WTSClientName,
            WTSClientDirectory,
            WTSClientProductId,
            WTSClientHardwareId,
            WTSClientAddress,
            WTSClientDisplay,
            WTSClientProtocolType
        }

        /// <summary>
        /// Returns false on failure; on success ppBuffer points to memory allocated by the API,
        /// which the GetWts helpers release with WTSFreeMemory in their finally blocks.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
        private static extern bool WTSQuerySessionInformation(
            IntPtr hServer,
            int SessionId,
            WTS_INFO_CLASS WTSInfoClass,
            out IntPtr ppBuffer,
            out int pBytesReturned);

        [DllImport("Wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        //machine‐level only fingerprint digest

        public string GetFingerprintString(string Username)
        {
            // machine‐level values include:
            // MachineName
            // OS version
            // Processor count
            // ProcessorId
            // BIOS serial
            // BaseBoard serial
            // Disk info list
            // Logical drive list
            // MAC list
            // Video controller list

            StringBuilder builder = new StringBuilder();

            // 1) MachineName
            string machineName = Environment.MachineName;
            if (machineName == null) machineName = string.Empty;
            // Each field is written as Key=value; for example "MachineName=PC1;". Fields follow
            // the numbered order below, so the digest depends on that order as well as on the
            // values.
            this.AppendKeyValue(builder, "MachineName", machineName);

            // 2) OSVersion
            string osVersion = null;
            if (Environment.OSVersion != null)
            {
                osVersion = Environment.OSVersion.VersionString;
            }
            if (osVersion == null) osVersion = string.Empty;
            this.AppendKeyValue(builder, "OSVersion", osVersion);

            // 3) Processor count
            int processorCount = Environment.ProcessorCount;
            // Written as decimal text, for example "ProcessorCount=8;".
            this.AppendKeyValue(builder, "ProcessorCount", processorCount.ToString());

            // 4) ProcessorId
            string processorId = this.SafeQuerySingleWmiProperty(
                "SELECT ProcessorId FROM Win32_Processor",
                "ProcessorId");
            // Only the first non-empty ProcessorId among Win32_Processor instances is used, so a
            // second processor never contributes.
            this.AppendKeyValue(builder, "ProcessorId", processorId);

            // 5) BIOS SerialNumber
            string biosSerial = this.SafeQuerySingleWmiProperty(
                "SELECT SerialNumber FROM Win32_BIOS",
                "SerialNumber");
            // A missing serial still writes "BIOSSerial=;", so the set of keys stays the same
            // whether or not WMI answers.
            this.AppendKeyValue(builder, "BIOSSerial", biosSerial);

            // 6) BaseBoard SerialNumber
            string baseBoardSerial = this.SafeQuerySingleWmiProperty(
                "SELECT SerialNumber, Manufacturer, Product FROM Win32_BaseBoard",
                "SerialNumber");
            // The query also selects Manufacturer and Product, but only SerialNumber is read, so
            // those two never enter the fingerprint.
            this.AppendKeyValue(builder, "BaseBoardSerial", baseBoardSerial);

            // 7) Disk drive info (list)
            List<string> diskList = this.GetDiskDriveInfo();
            // Entries are joined with '|' in the order WMI returns them, with no sorting, so the
            // same disks listed in another order give a different digest.
            string diskJoined = this.JoinListWithSeparator(diskList, "|");
            this.AppendKeyValue(builder, "Disks", diskJoined);

            // 8) Logical drive info (list)
            List<string> logicalList = this.GetLogicalDriveSummaries();
            string logicalJoined = this.JoinListWithSeparator(logicalList, "|");
            // Two drives might give "C:\,Fixed,256060514304|D:\,CDRom,", where the second total is
            // empty because that drive was not ready.
            this.AppendKeyValue(builder, "LogicalDrives", logicalJoined);

            // 9) MAC address list
            List<string> macList = this.GetMacAddresses();
            string macJoined = this.JoinListWithSeparator(macList, "|");
            // Every interface with a non-zero address is listed, with no filtering by type or
            // status, so adding or removing any adapter changes the digest.
            this.AppendKeyValue(builder, "MACs", macJoined);

            // 10) Video controller info (list)
            List<string> videoList = this.GetVideoControllerInfo();
            string videoJoined = this.JoinListWithSeparator(videoList, "|");
            this.AppendKeyValue(builder, "Video", videoJoined);

            // Appended last and only when non-empty, so null and "" produce the same string.
            if (!string.IsNullOrEmpty(Username))
            {
                this.AppendKeyValue(builder, "TaldeToUsername", Username);
            }

            return builder.ToString();
        }

        public byte[] GetFingerprintSha256Bytes(string Username)
        {
            string fpString = this.GetFingerprintString(Username);
            if (fpString == null) fpString = string.Empty;

            // UTF-8 makes the bytes independent of the system code page, so non-ASCII names hash
            // the same way on every run.
            byte[] inputBytes = Encoding.UTF8.GetBytes(fpString);

            SHA256Managed sha256 = new SHA256Managed();
            // Yields 32 bytes; a new hasher is created per call and never shared.
            return sha256.ComputeHash(inputBytes);
        }

        public string GetFingerprintSha256Hex(string Username)
        {
            byte[] hash = this.GetFingerprintSha256Bytes(Username);
            if (hash == null) return string.Empty;

            // 32 bytes times 2 gives 64 characters, the exact output length.
            StringBuilder hexBuilder = new StringBuilder(hash.Length * 2);

            int i = 0;
            while (i < hash.Length)
            {
                // Each byte becomes two lowercase hex digits with a leading zero, so 0x0A gives
                // "0a" and 255 gives "ff". The result is always 64 characters.
                hexBuilder.AppendFormat("{0:x2}", hash[i]);
                i = i + 1;
            }

            return hexBuilder.ToString();
        }

        public string GetFingerprintSha256Base64(string Username)
        {
            byte[] hash = this.GetFingerprintSha256Bytes(Username);
            if (hash == null) return string.Empty;

            // 32 bytes encode to 44 Base64 characters, ending in one '=' of padding.
            return Convert.ToBase64String(hash);
        }

        //console/RDP‐session aware fingerprint digest

        public string GetSessionFingerprintString(string Username)
        {
            //session‐level values include:
            // WindowsIdentity SID
            // UserDomainName
            // UserName
            // Scope (RDP or Console)
            // ClientName (RDP)
            // ClientProtocolType (RDP)
            // ClientAddressFamily (RDP)
            // TaldeToUsername

            RdpClientInfo rdp = this.GetRdpClientInfo();

            // The remote-client check runs first, so its WTS queries happen even though its result
            // is written only after the user fields.
            StringBuilder builder = new StringBuilder();

            // 1) Windows identity SID
            string userSid = this.GetCurrentUserSid();
            // Empty when the identity cannot be read, which still writes "UserSid=;".
            this.AppendKeyValue(builder, "UserSid", userSid);

            // 2) Domain and user
            string userDomain = Environment.UserDomainName ?? string.Empty;
            this.AppendKeyValue(builder, "UserDomain", userDomain);

            string userName = Environment.UserName ?? string.Empty;
            this.AppendKeyValue(builder, "UserName", userName);

            // 3) RDP / console scope
            if (rdp.IsRdp == true)
            {
                // RDP strings carry, in order: Scope, ClientName, ClientProtocolType,
                // ClientAddressFamily, then the optional username.
                this.AppendKeyValue(builder, "Scope", "RDP");

                // 4) WTS client name/protocol/address family
                this.AppendKeyValue(builder, "ClientName", rdp.ClientName);
                // Decimal text of the 16-bit protocol value, for example "2". It is empty when
                // only the client name marked the session as remote.
                this.AppendKeyValue(builder, "ClientProtocolType", rdp.ProtocolType);

                // Queried only in this branch, so console sessions make no WTSClientAddress call
                // and their string never has this key.
                string af = this.GetWtsClientAddressFamily();
                this.AppendKeyValue(builder, "ClientAddressFamily", af);

                if (!string.IsNullOrEmpty(Username))
                {
                    this.AppendKeyValue(builder, "TaldeToUsername", Username);
                }

                return builder.ToString();
            }
            else
            {
                // A console string has only UserSid, UserDomain, UserName, Scope and the optional
                // username, so it does not vary with any client machine.
                this.AppendKeyValue(builder, "Scope", "Console");

                if (!string.IsNullOrEmpty(Username))
                {
                    this.AppendKeyValue(builder, "TaldeToUsername", Username);
                }

                return builder.ToString();
            }
        }

        public string GetSessionFingerprintSha256Hex(string Username)
        {
            // The session string is hashed the same way as the machine string: UTF-8, then
            // SHA-256. The keys differ, so session and machine digests differ even for the same
            // Username.
            string fp = this.GetSessionFingerprintString(Username);
            if (fp == null) fp = string.Empty;

            byte[] inputBytes = Encoding.UTF8.GetBytes(fp);

            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(inputBytes);

            StringBuilder hexBuilder = new StringBuilder(hash.Length * 2);

            int i = 0;
            while (i < hash.Length)
            {
                hexBuilder.AppendFormat("{0:x2}", hash[i]);
                i = i + 1;
            }

            return hexBuilder.ToString();
        }

        public string GetSessionFingerprintSha256Base64(string Username)
        {
            string fp = this.GetSessionFingerprintString(Username);
            if (fp == null) fp = string.Empty;

            byte[] inputBytes = Encoding.UTF8.GetBytes(fp);

            SHA256Managed sha256 = new SHA256Managed();
            byte[] hash = sha256.ComputeHash(inputBytes);

            // Same 44-character Base64 form as the machine digest.
            return Convert.ToBase64String(hash);
        }

        // helpers

        private struct RdpClientInfo
        {
            /// <summary>
            /// Set by GetRdpClientInfo when either the protocol type or the client name shows a
            /// remote client.
            /// </summary>
            public bool IsRdp;
            public string ClientName;
            public string ProtocolType;
        }

        /// <summary>
        /// Sequential layout: a 4-byte AddressFamily followed by 20 inline bytes, 24 bytes in
        /// total. GetWtsClientAddressFamily checks the returned buffer against this size. Only
        /// AddressFamily is read afterwards.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct WTS_CLIENT_ADDRESS
        {
            public Int32 AddressFamily;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Address;
        }

        /// <summary>
        /// Null key or value becomes empty, so ("Disks", null) appends "Disks=;". A null builder
        /// makes the call do nothing.
        /// </summary>
        private void AppendKeyValue(StringBuilder builder, string key, string value)
        {
            if (builder == null) return;
            if (key == null) key = string.Empty;
            if (value == null) value = string.Empty;

            builder.Append(key);
            builder.Append("=");
            builder.Append(value);
            builder.Append(";");
        }

        /// <summary>
        /// A null list gives "" and a null separator falls back to ",". Null elements become empty
        /// but are still separated, so ["a", null, "b"] with "|" gives "a||b". An empty list gives
        /// "".
        /// </summary>
        private string JoinListWithSeparator(List<string> items, string separator)
        {
            if (items == null) return string.Empty;
            if (separator == null) separator = ",";

            StringBuilder builder = new StringBuilder();

            int i = 0;
            while (i < items.Count)
            {
                string item = items[i];
                if (item == null) item = string.Empty;

                if (i > 0)
                {
                    builder.Append(separator);
                }

                builder.Append(item);
                i = i + 1;
            }

            return builder.ToString();
        }

        private List<string> GetMacAddresses()
        {
            List<string> list = new List<string>();

            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

                int i = 0;
                while (i < interfaces.Length)
                {
                    NetworkInterface ni = interfaces[i];

                    if (ni != null)
                    {
                        PhysicalAddress phys = ni.GetPhysicalAddress();
                        if (phys != null)
                        {
                            byte[] bytes = phys.GetAddressBytes();
                            // Interfaces that report no hardware address return an empty array and
                            // are skipped.
                            if (bytes != null && bytes.Length > 0)
                            {
                                // skip all-zero MAC
                                bool allZero = true;
                                int j = 0;
                                while (j < bytes.Length)
                                {
                                    if (bytes[j] != 0)
                                    {
                                        allZero = false;
                                        break;
                                    }
                                    j = j + 1;
                                }

                                if (allZero == false)
                                {
                                    StringBuilder mac = new StringBuilder();
                                    j = 0;
                                    while (j < bytes.Length)
                                    {
                                        if (j > 0)
                                        {
                                            mac.Append("-");
                                        }
                                        // Uppercase, two digits per byte, dash-separated: bytes
                                        // 0x00, 0x1A, 0xFF give "00-1A-FF".
                                        mac.Append(bytes[j].ToString("X2"));
                                        j = j + 1;
                                    }

                                    list.Add(mac.ToString());
                                }
                            }
                        }
                    }

                    i = i + 1;
                }
            }
            catch
            {
                // ignore errors -> return whatever we have
            }

            // On an exception partway through, returns the addresses collected before it.
            return list;
        }

        private List<string> GetDiskDriveInfo()
        {
            List<string> list = new List<string>();

            try
            {
                // Four properties per physical disk are read into one
                // "Model:...,Serial:...,Size:...,MediaType:..." entry.
                string query = "SELECT Model, SerialNumber, Size, MediaType FROM Win32_DiskDrive";
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                using ManagementObjectCollection collection = searcher.Get();

                foreach (ManagementObject mo in collection)
                {
                    // Disposes each WMI object after reading, even when reading throws.
                    using (mo)
                    {
                        if (mo != null)
                        {
                            // ReadWmiPropertySafe gives trimmed text or empty, so a disk without a
                            // serial yields "Serial:" followed directly by ",Size:".
                            string model = this.ReadWmiPropertySafe(mo, "Model");
                            string serial = this.ReadWmiPropertySafe(mo, "SerialNumber");
                            string size = this.ReadWmiPropertySafe(mo, "Size");
                            string mediaType = this.ReadWmiPropertySafe(mo, "MediaType");

                            StringBuilder entry = new StringBuilder();
                            entry.Append("Model:");
                            entry.Append(model);
                            entry.Append(",Serial:");
                            entry.Append(serial);
                            entry.Append(",Size:");
                            entry.Append(size);
                            entry.Append(",MediaType:");
                            entry.Append(mediaType);

                            list.Add(entry.ToString());
                        }
                    }
                }
            }
            catch
            {
                // ignore errors -> return whatever we have
            }

            // After a failure, only the disks read before it are returned.
            return list;
        }

        private List<string> GetLogicalDriveSummaries()
        {
            List<string> list = new List<string>();

            try
            {
                DriveInfo[] drives = DriveInfo.GetDrives();

                int i = 0;
                while (i < drives.Length)
                {
                    DriveInfo d = drives[i];
                    if (d != null)
                    {
                        string name = d.Name ?? string.Empty;
                        string driveType = d.DriveType.ToString();
                        string total = string.Empty;

                        // This inner try means a failing TotalSize blanks only this drive's total,
                        // and the remaining drives are still listed.
                        try
                        {
                            // Drives that are not ready keep an empty total, so inserting media
                            // can change the digest.
                            if (d.IsReady == true)
                            {
                                total = d.TotalSize.ToString();
                            }
                        }
                        catch
                        {
                            total = string.Empty;
                        }

                        StringBuilder entry = new StringBuilder();
                        entry.Append(name);
                        entry.Append(",");
                        entry.Append(driveType);
                        entry.Append(",");
                        entry.Append(total);

                        list.Add(entry.ToString());
                    }

                    i = i + 1;
                }
            }
            catch
            {
                // ignore errors -> return whatever we have
            }

            return list;
        }

        private List<string> GetVideoControllerInfo()
        {
            List<string> list = new List<string>();

            try
            {
                // Each controller becomes one "Name:...,Compat:...,Mode:...,Bits:..." entry.
                string query = "SELECT Name, AdapterCompatibility, VideoModeDescription, CurrentBitsPerPixel FROM Win32_VideoController";
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                using ManagementObjectCollection collection = searcher.Get();

                foreach (ManagementObject mo in collection)
                {
                    using (mo)
                    {
                        if (mo != null)
                        {
                            string name = this.ReadWmiPropertySafe(mo, "Name");
                            string compat = this.ReadWmiPropertySafe(mo, "AdapterCompatibility");
                            string mode = this.ReadWmiPropertySafe(mo, "VideoModeDescription");
                            // The mode and bits-per-pixel values follow the current display
                            // setting, so changing resolution or color depth changes the machine
                            // digest.
                            string bits = this.ReadWmiPropertySafe(mo, "CurrentBitsPerPixel");

                            StringBuilder entry = new StringBuilder();
                            entry.Append("Name:");
                            entry.Append(name);
                            entry.Append(",Compat:");
                            entry.Append(compat);
                            entry.Append(",Mode:");
                            entry.Append(mode);
                            entry.Append(",Bits:");
                            entry.Append(bits);

                            list.Add(entry.ToString());
                        }
                    }
                }
            }
            catch
            {
                // ignore errors -> return whatever we have
            }

            return list;
        }

        /// <summary>
        /// Returns the first non-empty trimmed value across instances: instances giving "" and then
        /// "ABC" yield "ABC". A null query gives "".
        /// </summary>
        private string SafeQuerySingleWmiProperty(string query, string propertyName)
        {
            if (query == null) return string.Empty;
            if (propertyName == null) propertyName = string.Empty;

            try
            {
                using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
                using ManagementObjectCollection collection = searcher.Get();

                foreach (ManagementObject mo in collection)
                {
                    using (mo)
                    {
                        if (mo != null)
                        {
                            string value = this.ReadWmiPropertySafe(mo, propertyName);
                            if (string.IsNullOrEmpty(value) == false)
                            {
                                // Returning here still disposes the current object, the collection
                                // and the searcher.
                                return value;
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignore errors -> caller will treat as empty
            }

            // Reached when no instance had a value or the query failed.
            return string.Empty;
        }

        /// <summary>
        /// Reads one property through the ManagementObject indexer. An unknown property name or any
        /// other read failure is caught and gives empty.
        /// </summary>
        private string ReadWmiPropertySafe(ManagementObject mo, string propertyName)
        {
            if (mo == null) return string.Empty;
            if (propertyName == null) propertyName = string.Empty;

            try
            {
                object raw = mo[propertyName];
                if (raw == null) return string.Empty;

                string text = raw.ToString();
                if (text == null) return string.Empty;

                // Trimming keeps surrounding whitespace in a value from altering the fingerprint.
                return text.Trim();
            }
            catch
            {
                return string.Empty;
            }
        }

        private string GetCurrentUserSid()
        {
            try
            {
                using WindowsIdentity id = WindowsIdentity.GetCurrent();
                // Any failure getting or reading the identity gives empty rather than throwing.
                if (id == null) return string.Empty;

                SecurityIdentifier sid = id.User;
                if (sid == null) return string.Empty;

                string value = sid.Value;
                if (value == null) return string.Empty;

                return value;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Starts from a console result and upgrades it to remote on either of two signals.
        /// </summary>
        private RdpClientInfo GetRdpClientInfo()
        {
            RdpClientInfo info;
            info.IsRdp = false;
            info.ClientName = string.Empty;
            info.ProtocolType = string.Empty;

            // 1) try protocol type first
            string protoText = this.GetWtsClientProtocolType();

            if (string.IsNullOrEmpty(protoText) == false && protoText != "0")
            {
                // 0 = console session; non-zero => remote session
                info.IsRdp = true;
            }

            // The protocol text is kept even when it is "0" or empty; it is written out only in
            // the RDP branch.
            info.ProtocolType = protoText ?? string.Empty;

            // 2) also accept non-empty WTSClientName as RDP signal
            string clientName = this.GetWtsClientName();

            // A non-empty name alone also marks the session as remote. So if the protocol query
            // failed but a name came back, IsRdp is true and ProtocolType is empty.
            if (string.IsNullOrEmpty(clientName) == false)
            {
                info.ClientName = clientName;

                if (info.IsRdp == false)
                {
                    info.IsRdp = true;
                }
            }

            return info;
        }

        private string GetWtsClientName()
        {
            IntPtr pBuffer = IntPtr.Zero;
            int bytesReturned = 0;

            try
            {
                bool ok = WTSQuerySessionInformation(
                    IntPtr.Zero,
                    WTS_CURRENT_SESSION,
                    WTS_INFO_CLASS.WTSClientName,
                    out pBuffer,
                    out bytesReturned);

                // A byte count of 1 or less means the buffer holds at most the terminator, which
                // is treated as no name.
                if (ok == false || pBuffer == IntPtr.Zero || bytesReturned <= 1)
                {
                    return string.Empty;
                }

                // The import uses the default ANSI character set, so the buffer is read as an ANSI
                // string.
                string text = Marshal.PtrToStringAnsi(pBuffer);
                if (text == null) return string.Empty;

                return text.Trim();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                // Frees the buffer on every path, including early returns and exceptions. Because
                // pBuffer starts at zero, nothing is freed when the call never assigned it.
                if (pBuffer != IntPtr.Zero)
                {
                    WTSFreeMemory(pBuffer);
                }
            }
        }

        private string GetWtsClientProtocolType()
        {
            IntPtr pBuffer = IntPtr.Zero;
            int bytesReturned = 0;

            try
            {
                bool ok = WTSQuerySessionInformation(
                    IntPtr.Zero,
                    WTS_CURRENT_SESSION,
                    WTS_INFO_CLASS.WTSClientProtocolType,
                    out pBuffer,
                    out bytesReturned);

                // At least 2 bytes are needed to read the 16-bit value.
                if (ok == false || pBuffer == IntPtr.Zero || bytesReturned < 2)
                {
                    return string.Empty;
                }

                // Read as a signed 16-bit value, then cast to ushort so large values print as
                // positive: 0xFFFF gives "65535", not "-1".
                ushort protocolType = (ushort)Marshal.ReadInt16(pBuffer);
                return protocolType.ToString();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (pBuffer != IntPtr.Zero)
                {
                    WTSFreeMemory(pBuffer);
                }
            }
        }

        private string GetWtsClientAddressFamily()
        {
            IntPtr pBuffer = IntPtr.Zero;
            int bytesReturned = 0;

            try
            {
                bool ok = WTSQuerySessionInformation(
                    IntPtr.Zero,
                    WTS_CURRENT_SESSION,
                    WTS_INFO_CLASS.WTSClientAddress,
                    out pBuffer,
                    out bytesReturned);

                // The struct is 24 bytes; a shorter buffer is treated as no address.
                if (ok == false || pBuffer == IntPtr.Zero || bytesReturned < Marshal.SizeOf(typeof(WTS_CLIENT_ADDRESS)))
                {
                    return string.Empty;
                }

                // Copies the data into a managed struct, so the native buffer can be freed in
                // finally.
                WTS_CLIENT_ADDRESS addr = (WTS_CLIENT_ADDRESS)Marshal.PtrToStructure(pBuffer, typeof(WTS_CLIENT_ADDRESS));

                // Any family other than IPv4 and IPv6 is kept as text, for example "AF_0", rather
                // than dropped, so it still feeds the fingerprint.
                if (addr.AddressFamily == (int)AddressFamily.InterNetwork)
                {
                    // AddressFamily.InterNetwork is 2 and InterNetworkV6 is 23; only these two get
                    // names.
                    return "IPv4";
                }

                if (addr.AddressFamily == (int)AddressFamily.InterNetworkV6)
                {
                    return "IPv6";
                }

                StringBuilder text = new StringBuilder();
                text.Append("AF_");
                text.Append(addr.AddressFamily.ToString());

                return text.ToString();
            }
            catch
            {
                return string.Empty;
            }
            finally
            {
                if (pBuffer != IntPtr.Zero)
                {
                    WTSFreeMemory(pBuffer);
                }
            }
        }
    }
}
