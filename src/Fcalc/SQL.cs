/*
 * Wraps database access in a base SQL class, whose virtual members do nothing and return neutral
 * values, and a FireBirdSql subclass that carries them out with the Firebird ADO.NET client.
 * Connection settings live in one FbConnectionStringBuilder, and each execute call works on a new
 * connection built from it. Staged calls run in three steps: an initial call builds cmd or da,
 * parameter calls add "@"-prefixed values, and an execute call runs it. These steps share the
 * instance's cmd, da and dt fields, so one staged command is in progress per instance. Failures
 * are logged to parent.debug.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using FirebirdSql.Data.FirebirdClient;

namespace Fcalc
{
    public class SQL
    {
        /// <summary>
        /// Set to false, with the error text in message, by command, procedure_execute and the
        /// data-returning methods when they fail. Only command and procedure_execute set it back to
        /// true.
        /// </summary>
        public bool Database_OK = true;
        public string message = "";
        public Form1 parent;

        /// <summary>
        /// The base versions run nothing: command and data_command_proc_add_blob report true, and
        /// the rest report false, 0 or an empty table.
        /// </summary>
        public virtual void Change_User(string UserId, string Password) { }
        public virtual void Change_Portnr(int portnr) { }
        public virtual void Change_Database(string ServerName, string Path_to_databse) { }
        public virtual bool command(string command) { return true; }
        public virtual bool Read_BLOB_to_file(string command, string Filename) { return false; }
        public virtual void close_connection() { }

        public virtual void procedure_new(string procedure) { }
        public virtual void procedure_add_par(string field, string value) { }
        public virtual int procedure_execute() { return 0; }

        public virtual DataTable get_data_singel_command(string command) 
        {
            DataTable DT = new DataTable();
            return DT;
        }
        public virtual void get_data_parameter_initial(string command) { }
        public virtual void get_data_parameter(string field, object value) { }
        public virtual DataTable get_data_parameter_execute() 
        {
            DataTable DT = new DataTable();
            return DT;
        }

        public virtual void data_command_initial(string command) { }
        public virtual void data_command_parameter(string field, object val) { }
        public virtual bool data_command_parameter_blob_image(string field, string photoFilePath) 
        {
            return false;
        }
        public virtual int data_command_execute() 
        {
            return 0;
        }

        /// <summary>
        /// The setters change this instance's settings before the test runs, so the settings stay
        /// changed whether the test passes or fails. An exception from the setters or from reading
        /// parent gives false.
        /// </summary>
        public bool Test_Database_Connection(string Host, string path, int portnr, string UserName, string Password) 
        {
            try
            {
                Change_Database(Host, path);
                Change_Portnr(portnr);
                Change_User(UserName, Password);
                return command(parent.SQL_strings.Teststring);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public virtual void data_command_executue_proc_initial(string command) { }
        public virtual void data_command_execute_proc_par(string field, object val) { }
        public virtual bool data_command_proc_add_blob(string field, string filename) { return true; }
        public virtual DataTable data_command_execute_proc_execute() { return new DataTable(); }
    }

    class FireBirdSql : SQL
    {
        /// <summary>
        /// Holds the server, database path, user, password, port and server type that every
        /// connection is built from; the Change_ methods edit it in place.
        /// </summary>
        private FbConnectionStringBuilder csb;
        private FbCommand cmd;
        private FbDataReader dr;
        private FbDataAdapter da;
        private DataTable dt;

        public FireBirdSql(Form1 p)
        {
            parent = p;
            csb = new FbConnectionStringBuilder();
        }

        /// <summary>
        /// The first constructor leaves the builder's defaults. This one and the next set a
        /// connection timeout of 30 and pick embedded or default server type, and only the next one
        /// sets the port.
        /// </summary>
        public FireBirdSql(Form1 p,string Server, string Database, string UserId, string Password, bool Embedded)
        {
            parent = p;
            csb = new FbConnectionStringBuilder();
            csb.DataSource = Server;
            csb.UserID = UserId;
            csb.Password = Password;
            csb.Database = Database;
            csb.ConnectionTimeout = 30;

            if (Embedded)
            {
                csb.ServerType = FbServerType.Embedded;
            }
            else
            {
                csb.ServerType = FbServerType.Default;
            }
        }

        public FireBirdSql(Form1 p, string Server, string Database, string UserId, string Password, int PortNr, bool Embedded)
        {
            parent = p;
            csb = new FbConnectionStringBuilder();
            csb.DataSource = Server;
            csb.UserID = UserId;
            csb.Password = Password;
            csb.Database = Database;
            csb.ConnectionTimeout = 30;
            if (Embedded)
            {
                csb.ServerType = FbServerType.Embedded;
            }
            else
            {
                csb.ServerType = FbServerType.Default;
            }
            csb.Port = PortNr;
        }

        public override void Change_User(string UserId, string Password)
        {
            csb.UserID = UserId;
            csb.Password = Password;
        }

        public override void Change_Portnr(int portnr)
        {
            csb.Port = portnr;
        }
        public override void Change_Database(string ServerName, string Path_to_databse)
        {
            csb.Database = Path_to_databse;
            csb.DataSource=ServerName;
        }

        /// <summary>
        /// ExecuteReader runs on a connection that the using block disposes right away, so dr is
        /// not read and only success counts. On failure the command text and the error are logged,
        /// and false is returned.
        /// </summary>
        public override bool command(string command)
        {
            try
            {
                cmd = new FbCommand();
                cmd.CommandText = command;
                using (cmd.Connection = new FbConnection(csb.ToString()))
                {
                    cmd.Connection.Open();
                    dr = cmd.ExecuteReader();
                }
                Database_OK = true;
                return true;
            }
            catch (Exception ex)
            {
                Database_OK = false;
                message = ex.Message;
                parent.debug.Add_text("ERROR: SQL: " + cmd.CommandText + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Streams column 0 of each row to Filename in 100-byte chunks using SequentialAccess,
        /// writing full chunks while GetBytes fills the buffer and then the last partial chunk.
        /// Example: a 250-byte value reads as 100, 100 and 50, and startIndex ends at 250, giving
        /// true. A query with no rows leaves an empty file and returns false. Exceptions propagate
        /// to the caller.
        /// </summary>
        public override bool Read_BLOB_to_file(string command, string Filename)
        {
            int bufferSize = 100;
            byte[] outbyte = new byte[bufferSize];
            cmd = new FbCommand();
            cmd.CommandText = command;
            using (FbConnection conn = new FbConnection(csb.ToString()))
            {
                long retval;
                long startIndex;

                startIndex = 0;
                using (cmd.Connection = conn)
                {
                    cmd.Connection.Open();
                    // Get the photo image as an array
                    dr = cmd.ExecuteReader(CommandBehavior.SequentialAccess);
                    FileStream fs=new FileStream(Filename,FileMode.Create, FileAccess.Write);
                    BinaryWriter bw = new BinaryWriter(fs);
                    try
                    {
                        while (dr.Read())
                        {
                            //get new photo
                            retval = dr.GetBytes(0, startIndex, outbyte, 0, bufferSize);

                            //Keep reading from BLOB untill -1
                            while (retval == bufferSize)
                            {
                                //Save file to disk
                                bw.Write(outbyte);
                                bw.Flush();

                                // Repeat untill no more bytes can be retrived
                                startIndex += bufferSize;
                                retval = dr.GetBytes(0, startIndex, outbyte, 0, bufferSize);
                            }

                            startIndex = startIndex + retval;
                            bw.Write(outbyte, 0, (int)retval);
                            bw.Flush();
                        }
                    }
                    finally
                    {
                        bw.Close();
                        fs.Close(); fs.Dispose();
                    }

                    dr.Close();
                    conn.Close();
                }

                if (startIndex > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Closes the last command's connection and ignores any exception, such as when no command
        /// exists yet.
        /// </summary>
        public override void close_connection()
        {
            try
            {
                cmd.Connection.Close();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Starts a staged stored procedure call; procedure_add_par adds "@" parameters to this
        /// cmd, and procedure_execute attaches the connection.
        /// </summary>
        public override void procedure_new(string procedure)
        {
            cmd = new FbCommand(procedure);
            cmd.CommandType = CommandType.StoredProcedure;
        }
        public override void procedure_add_par(string field, string value)
        {
            cmd.Parameters.Add("@" + field, value);
        }
        /// <summary>
        /// Returns the first column of the first row as an int; a null result converts to 0. Any
        /// exception is logged, recorded, and gives -1.
        /// </summary>
        public override int procedure_execute()
        {
            int back=0;
            try
            {
                using (cmd.Connection = new FbConnection(csb.ToString()))
                {
                    cmd.Connection.Open();
                    back = Convert.ToInt32(cmd.ExecuteScalar());
                }
                Database_OK = true;
                return back;
            }
            catch (Exception ex)
            {
                Database_OK = false;
                message = ex.Message;
                parent.debug.Add_text("ERROR: SQL: " + cmd.CommandText + ex.Message);
                    return -1;
            }
        }

        /// <summary>
        /// The adapter opens and closes the connection during Fill. On failure, the error and the
        /// command are logged and dt is still returned, empty or partly filled. dt is a new table
        /// on each call, so tables returned earlier do not change.
        /// </summary>
        public override DataTable get_data_singel_command(string command)
        {
            dt = new DataTable();

            try
            {
                using (FbDataAdapter da = new FbDataAdapter(command, new FbConnection(csb.ToString())))
                {
                    da.Fill(dt);
                }
            }
            catch (Exception ex) 
            {
                Database_OK = false;
                message = ex.Message;
                parent.debug.Add_text("ERROR: FireBirdSql: Get_Data: " + ex.Message);
                parent.debug.Add_text("ERROR: FireBirdSql: Get_Data Command: " + command);
            }

            return dt;
        }

        /// <summary>
        /// Must come before get_data_parameter and get_data_parameter_execute, which work on this
        /// adapter and this dt.
        /// </summary>
        public override void get_data_parameter_initial(string command)
        {
            dt = new DataTable();
            da = new FbDataAdapter(command, new FbConnection(csb.ToString()));
        }
        public override void get_data_parameter(string field, object value)
        {
            da.SelectCommand.Parameters.Add("@" + field, value);
        }
        /// <summary>
        /// Returns a new empty table on failure, after logging the command text.
        /// </summary>
        public override DataTable get_data_parameter_execute()
        {
            try
            {
                da.Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                Database_OK = false;
                message = ex.Message;
                parent.debug.Add_text("ERROR: SQL GET_DATA_PARAM: " + da.SelectCommand.CommandText + ex.Message);
                    return new DataTable();
            }
        }

        /// <summary>
        /// Begins a staged text command for data_command_parameter,
        /// data_command_parameter_blob_image and data_command_execute.
        /// </summary>
        public override void data_command_initial(string command)
        {
            cmd = new FbCommand(command);
            cmd.CommandType = CommandType.Text;
        }

        public override void data_command_parameter(string field, object val)
        {
            cmd.Parameters.Add("@" + field, val);
        }

        /// <summary>
        /// Reads the whole file into memory and adds it as a byte-array parameter. If the file
        /// cannot be read, it returns false and adds nothing.
        /// </summary>
        public override bool data_command_parameter_blob_image(string field, string photoFilePath)
        {
            byte[] photoData;
            try
            {
                FileStream fStream = new FileStream(photoFilePath, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fStream);
                photoData = br.ReadBytes((int)fStream.Length);
                br.Close();
                fStream.Close();
            }
            catch (Exception) { return false; }

            cmd.Parameters.Add("@" + field, photoData);
            return true;
        }

        /// <summary>
        /// Returns the row count from ExecuteNonQuery, or -1 after logging an exception;
        /// Database_OK and message are left unchanged.
        /// </summary>
        public override int data_command_execute()
        {
            try
            {
                int back = -1;

                using (cmd.Connection = new FbConnection(csb.ToString()))
                {
                    cmd.Connection.Open();
                    back = cmd.ExecuteNonQuery();
                }
                return back;
            }
            catch (Exception ex)
            {
                parent.debug.Add_text("ERROR: SQL: DATA_COMM_EXE: " + cmd.CommandText + ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// The select command is switched to StoredProcedure, so data_command_execute_proc_execute
        /// fills dt with the rows the procedure returns.
        /// </summary>
        public override void data_command_executue_proc_initial(string command)
        {
            dt = new DataTable();
            da = new FbDataAdapter(command, new FbConnection(csb.ToString()));
            da.SelectCommand.CommandType = System.Data.CommandType.StoredProcedure;
        }
        public override void data_command_execute_proc_par(string field, object val)
        {
            da.SelectCommand.Parameters.Add("@" + field, val);
        }
        /// <summary>
        /// Returns false without adding the parameter when the file cannot be read.
        /// </summary>
        public override bool data_command_proc_add_blob(string field, string filename)
        {
            try
            {
                byte[] photoData;
                FileStream fStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                BinaryReader br = new BinaryReader(fStream);
                photoData = br.ReadBytes((int)fStream.Length);
                br.Close();
                fStream.Close();
                da.SelectCommand.Parameters.Add("@" + field, photoData);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// On failure, logs the procedure name and error, records them, and returns a new empty
        /// table.
        /// </summary>
        public override DataTable data_command_execute_proc_execute()
        {
            try
            {
                da.Fill(dt);
                return dt;
            }
            catch (Exception ex)
            {
                Database_OK = false;
                message = ex.Message;
                parent.debug.Add_text("ERROR: SQL: " + da.SelectCommand.CommandText + ex.Message);
                return new DataTable();
            }
        }
    }
}
