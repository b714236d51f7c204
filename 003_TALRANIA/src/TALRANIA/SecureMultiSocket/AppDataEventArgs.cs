/*
 * Turns received frame bytes into event arguments. The application-data, ack and nak classes copy
 * each frame's byte stream into arrays and, on every read, wrap those arrays in a new Collection.
 * The identification class decodes a 64-bit value plus up to three optional trailing blocks. The
 * last class decodes an IPv4 address and a port.
 */
using System;
using System.Collections.ObjectModel;

namespace TALRANIA.SecureMultiSocket
{
    internal class AppDataEventArgs : EventArgs
    {
        private byte[] _header;
        private byte[] _data;

        public AppDataEventArgs (BinaryFrame header, BinaryFrame data)
        {
            _data = data.GetByteStream ();
            _header = header.GetByteStream();
             
        }
        public AppDataEventArgs(byte[] header, byte[] data)
        {
            _data = data ;
            _header = header ;
        }

        public Collection<Byte> Header { 
            get { return new Collection<Byte>(_header); } 
        }
        
        public Collection<Byte> Data
        {
            get { return new Collection<Byte>(_data); }
        }
    }

   internal class AckDataEventArgs : EventArgs
   {
       private byte[] _ackdata;

       public AckDataEventArgs(BinaryFrame ack)
        {
            _ackdata = ack.GetByteStream ();
        }
       
       public Collection<Byte> AckData 
       { 
            get { return new Collection<Byte>(_ackdata); } 
        }

    }
   internal class NakDataEventArgs : EventArgs
   {
       private byte[] _nakdata;

       public NakDataEventArgs(BinaryFrame nak)
       {
           _nakdata = nak.GetByteStream();
       }

       public Collection<Byte> NakData
       {
           get { return new Collection<Byte>(_nakdata); }
       }

   }
   /// <summary>
   /// Contains the argument of the Indentification Event
   /// </summary>
   internal class IdnDataEventArgs : EventArgs
   {
       private Int64 _idndata;
       private byte[] key = null  ;
       private byte[] channelStat = null;
       private byte[] authentication = null;

       public IdnDataEventArgs(BinaryFrame idn)
       {
           byte[] b = idn.GetByteStream();
           // The first eight bytes are assembled little-endian, so b[0] is the lowest byte: bytes
           // 01 02 00 00 00 00 00 00 give 0x0201 = 513. A stream shorter than eight bytes throws
           // here.
           _idndata = (Int64)b[0];
           _idndata += (Int64)b[1] << 8;
           _idndata += (Int64)b[2] << 16;
           _idndata += (Int64)b[3] << 24;
           _idndata += (Int64)b[4] << 32;
           _idndata += (Int64)b[5] << 40;
           _idndata += (Int64)b[6] << 48;
           _idndata += (Int64)b[7] << 56;

           // Each optional block is taken only when the frame's Count reaches that block's end:
           // the key at offsets 8–135, the channel status at 136–151 and the authentication at
           // 152–167. A shorter frame leaves the later fields null.
           if (idn.Count >= 8 + 128)   key = idn.GetByteStream (8 ,128);
           if (idn.Count >= 8 + 128 + 16) channelStat = idn.GetByteStream (8 + 128 , 16);
           if (idn.Count >= 8 + 128 + 16 + 16) authentication = idn.GetByteStream (8 + 128 + 16 , 16);


       }

       public Int64 IdnData
       {
           get { return _idndata ; }
       }
       public byte [] KeyData
       {
           get { return key ; }
       }
       public Byte [] ChannelStatus
       {
           get { return channelStat; }
       }
       public Byte[] Authentication
       {
           get { return authentication ; }
       }


   }

   internal class EscDataEventArgs : EventArgs
   {
       private System.Net.IPAddress _IpData ;
       private int _PortData ;


       public EscDataEventArgs(BinaryFrame idn)
       {
           Byte [] br = idn.GetByteStream();


           byte[] ipaddr = new byte[4];
           int port = 0 ;

           // Only the even offsets 0, 2, 4 and 6 supply address bytes; the odd bytes between them
           // are ignored, and the stream needs at least ten bytes.
           ipaddr[0] = br[0];
           ipaddr[1] = br[2];
           ipaddr[2] = br[4];
           ipaddr[3] = br[6];

           // The port is little-endian: br[8] = 0x50 and br[9] = 0x00 give 80.
           port = br[8] + (br[9] << 8);

           _IpData = new System.Net.IPAddress(ipaddr);
           _PortData = port;
       }

       public System.Net.IPAddress IPData
       {
           get { return _IpData ; }
       }
       public int PortData
       {
           get { return _PortData; }
       }


   }



}
