/*
 * Exposes the functions of the native USB_WMBUS_SDK.dll to managed code through P/Invoke, along
 * with constants and an error enum for reading the values they use. Each extern method forwards
 * its arguments straight to the native export and returns that function's uint result. Nothing
 * here keeps state of its own, so any state or required call order lives in the native library.
 * Most functions share one pattern: a single byte array is handed to native code, which either
 * reads settings from it or writes results into it.
 */
using System;
using System.Runtime.InteropServices;

namespace WirelessMBusGUI
{
  /// <summary>
  /// No access modifier is given, so the class is internal. Every member is static, so callers
  /// never need an instance.
  /// </summary>
  class WMBusSDKInterface
  {
    #region "Dll Interface Wrapper"

        /// <summary>
        /// The runtime loads the DLL and resolves this export on the first call. If the file cannot
        /// be found, the call throws DllNotFoundException, and if no export matches the name, it
        /// throws EntryPointNotFoundException.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_Open();

        /// <summary>
        /// The method name must match the native export exactly, so keep this spelling as it stands
        /// when calling or editing it.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMUSAPI_TestReady();  

        // Upgrade: support the buffer length
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SendCommandData(Byte bCommand, Byte[] cmdBuffer, Byte[] bDataBuffer, int DataLength);

        /// <summary>
        /// Takes no buffer, so only the uint result comes back through this signature.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_RecieveCommandData(); 

        /// <summary>
        /// Like the other single-buffer functions, this passes the byte array as a pointer to its
        /// first element. A byte array is blittable, so it is pinned during the call, and native
        /// writes appear in the same managed array afterwards. No length goes with the pointer, so
        /// the caller must allocate at least as many bytes as the native side writes.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetVersion(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_ResetBoard(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetCapability(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetFirmwareVersion(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetHardwareVersion(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetHardwareType(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetBoardMfgID(Byte[] bData); 

        /// <summary>
        /// For the Set functions, the caller fills the buffer with the values to apply before the
        /// call, using the same byte layout that the matching Get function fills.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetBoardMfgID(Byte[] bData);   

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetSerialPortParam(Byte[] bData); 

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetSerialPortParam(Byte[] bData);

        // Upgrade: Get and Set Temperature Sense Param 
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetTempSenseParam(Byte[] bData);
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetTempSenseParam(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWMBusDeviceType(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWMBusDeviceType(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWMBusMode(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWMBusMode(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWMBusDeviceMode(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWMBusDeviceMode(Byte[] bData);

        /// <summary>
        /// This is one of the few imports that passes a length alongside the buffer, which lets the
        /// native side bound how much it touches.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_ReadMeterData(Byte[] bData, int iLength);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_ReadSpecMeter(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_AddUpdateMeter(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetMeterList(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_UpdateMeterList(Byte[] bData);

        /// <summary>
        /// Takes both an iReserved argument and a Length, while GetGroupAttr further down takes
        /// only iReserved. Argument order must match the native signature.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetGroupMembers(Byte[] bData, int iReserved, int Length);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_FormMeterGroup(Byte[] bData); 

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetGroupMeterData(Byte[] bData); 

        /// <summary>
        /// Encryption keys travel through this plain byte array just like any other setting. The
        /// WMBUS_KEY_TYPE_* constants below name key types, but this signature does not tie them to
        /// it.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetEncryptKey(Byte[] bData); 

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetEncryptKey(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetTime(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetTime(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWMBusRespIntervals(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWMBusRespIntervals(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetDataTimeIntervals(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetDataTimeIntervals(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetNVMConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetNVMConfig(Byte[] bData);

        /// <summary>
        /// Passes an explicit length like ReadMeterData, so frame data is bounded by iLength rather
        /// than by an assumed size.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWMBusFrame(Byte[] bData, int iLength);

        /// <summary>
        /// Polls for an event and fills the buffer, using the same buffer convention as the Get
        /// functions.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_PollForEvent(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_ReadMeterAuthReq(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_RespMeterAuthReq(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWMBusAppliDataType(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWMBusAppliDataType(Byte[] bData);

        /// <summary>
        /// Unlike GetGroupMembers, this import passes no length after iReserved.
        /// </summary>
        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetGroupAttr(Byte[] bData, int iReserved);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetPrePostAmble_Length(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetPrePostAmble_Length(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWmBusRfPower(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWmBusRfPower(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetBoardControlConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetBoardControlConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetSleepModeConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetSleepModeConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetBoardLEDRSSIConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetBoardLEDRSSIConfig(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_ReadAttriAddUpdateMeter(Byte[] bData);  

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetFrameFormat(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetFrameFormat(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_Get_TRX_CALIB_DATA(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_Set_TRX_CALIB_DATA(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_GetWmBusRSSI(Byte[] bData);

        [DllImport("USB_WMBUS_SDK.dll")]
        public static extern uint WMBUSAPI_SetWmBusRSSI(Byte[] bData);



        #endregion

        // Values the board uses for results, device types, modes and key types.
        public const int WMBUS_RF_STATUS_SUCCESS = 0;

        /// <summary>
        /// Device type values run from 0 to 4. A value of 0 marks a configuration error rather than
        /// a real device type.
        /// </summary>
        public const int WMBUS_DEVTYPE_CONFIG_ERROR = 0;
        public const int WMBUS_DEVTYPE_METER = 1;
        public const int WMBUS_DEVTYPE_CONCENTRATOR = 2;
        public const int WMBUS_DEVTYPE_ROUTER = 3;
        public const int WMBUS_DEVTYPE_SNIFFER = 4;

        /// <summary>
        /// Install is the only mode value named here.
        /// </summary>
        public const int WMBUS_MODE_INSTALL = 1;

        /// <summary>
        /// Channel modes are numbered 0 through 8 with no gaps. For example, T1 is 3 and N2_A is 8,
        /// so any value above 8 has no name among these constants.
        /// </summary>
        public const int WMBUS_CHMODE_DEVICE_S1 = 0;
        public const int WMBUS_CHMODE_DEVICE_S1_M = 1;
        public const int WMBUS_CHMODE_DEVICE_S2 = 2;
        public const int WMBUS_CHMODE_DEVICE_T1 = 3;
        public const int WMBUS_CHMODE_DEVICE_T2 = 4;
        public const int WMBUS_CHMODE_DEVICE_R2_10 = 5;
        public const int WMBUS_CHMODE_DEVICE_R2_20 = 6;
        public const int WMBUS_CHMODE_DEVICE_N1_A = 7;
        public const int WMBUS_CHMODE_DEVICE_N2_A = 8;

        /// <summary>
        /// Key types run from 0 to 2: none, default and user.
        /// </summary>
        public const int WMBUS_KEY_TYPE_NONE = 0;
        public const int WMBUS_KEY_TYPE_DEFAULT = 1;
        public const int WMBUS_KEY_TYPE_USER = 2;
        /// <summary>
        /// The enum has no base type given, so it is backed by int. Every nonzero code is a
        /// multiple of 0x0100, which puts the error in the high byte and leaves the low byte zero.
        /// For example, STATUS_FAILS is 0x0B00, which is 2816 in decimal with a high byte of 0x0B.
        /// To see whether a returned uint is one of these codes, cast it to this enum and compare.
        /// </summary>
        public enum WMBus_SDK_ERROR {
            /// <summary>
            /// NONE is 0, the same value as WMBUS_RF_STATUS_SUCCESS, but the two are separate names
            /// of different types.
            /// </summary>
            WMBUS_ERROR_NONE					 = 0x0000,
            WMBUS_ERROR_DEVICE_NOT_FOUND		 = 0x0100,
            WMBUS_ERROR_DEVICE_NOT_OPENED		 = 0x0200,
            WMBUS_ERROR_ALREADY_OPENED			 = 0x0300,
            WMBUS_ERROR_ALREADY_CLOSED			 = 0x0400,
            WMBUS_ERROR_ON_SEND_COMMAND			 = 0x0500,
            WMBUS_ERROR_ON_SEND_DATA			 = 0x0600,
            WMBUS_ERROR_ON_RECEIVE_DATA			 = 0x0700,
            WMBUS_ERROR_BUFFER_SIZE				 = 0x0800,
            WMBUS_ERROR_INVALID_FRAME			 = 0x0900,
            WMBUS_ERROR_INVALID_FRAME_TAG		 = 0x0A00,
            WMBUS_ERROR_STATUS_FAILS			 = 0x0B00,
            WMBUS_ERROR_INVALID_POINTER			 = 0x0C00,
            WMBUS_ERROR_ON_READING_SIZE			 = 0x0D00,
            WMBUS_ERROR_ON_WRITING_SIZE			 = 0x0E00,
            WMBUS_ERROR_INVALID_FRAME_SIZE		 = 0x0F00,
            WMBUS_ERROR_INVALID_NUM_SAMPLES		 = 0x1000,
          
		  }
    }
}
