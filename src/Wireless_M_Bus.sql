CREATE TABLE tab1 (MeterID nvarchar(100), MeterType nvarchar(100), LastReading nvarchar(100), GroupID nvarchar(100), TimeStamp nvarchar(100), Status nvarchar(100), RSSI nvarchar(100));
CREATE TABLE Meter_Details (MeterID nvarchar(100), MeterType nvarchar(100), Reading nvarchar(100), GroupID nvarchar(100), TimeStamp nvarchar(100), Status nvarchar(100), RSSI nvarchar(100));
CREATE TABLE sniffer (L nvarchar(100), C nvarchar(100), M nvarchar(100), A nvarchar(100), CRC nvarchar(100), CI nvarchar(100), Data nvarchar(100), RSSI nvarchar(100), TimeStamp nvarchar(100));
CREATE TABLE table_temp (MeterID nvarchar(100), MeterType nvarchar(100), LastReading nvarchar(100), TimeStamp nvarchar(100), Status nvarchar(100));
CREATE TABLE Group_Details (ID nvarchar(100), Group_Name nvarchar(100));
CREATE TABLE Meter_Types (MeterType nvarchar(100));
